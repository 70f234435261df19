/*
 * Wraps a DbConnection so that schema metadata requests made through IDbSchema are forwarded to
 * it. A caller must assign the connection through the DbConnection property first. Each GetSchema
 * overload then checks that it is set and delegates to the connection's own GetSchema, while
 * Dispose only drops the reference. No connection is opened or closed here.
 */
using System.Drawing.Design; 
using System.Data; 
using System.Data.Common; 
using System.Security.Permissions; 
using Microsoft.DataWarehouse.Design;

namespace Devart.Data.DB2.AnalysisServices
{
	public class DB2Schema : IDbSchema
	{
		/// <summary>
		/// The only shared state. It is null until the property setter runs and null again after
		/// Dispose, and the GetSchema overloads throw while it is null.
		/// </summary>
		private DbConnection dbConnection;
#region Public Methods

		/// <summary>
		/// This inheritance demand requires code deriving from this member to come from an assembly
		/// signed with the given public key.
		/// </summary>
		[StrongNameIdentityPermissionAttribute(SecurityAction.InheritanceDemand, 
			PublicKey="0024000004800000940000000602000000240000525341310004" + 
			"000001000100272736AD6E5F9586BAC2D531EABC3ACC666C2F8EC879FA94F8" +
			"F7B0327D2FF2ED523448F83C3D5C5DD2DFC7BC99C5286B2C125117BF5CBE242" + 
			"B9D41750732B2BDFFE649C6EFB8E5526D526FDD130095ECDB7BF210809C6CDA" + 
			"D8824FAA9AC0310AC3CBA2AA0523567B2DFA7FE250B30FACBD62D4EC99B94AC4" +
			"7C7D3B28F1F6E4C8")]
		public void Dispose()
		{
			// Clears the reference without disposing the connection, which stays with whoever
			// assigned it.
			this.dbConnection = null;
		}

		[StrongNameIdentityPermissionAttribute(SecurityAction.InheritanceDemand, 
			PublicKey="0024000004800000940000000602000000240000525341310004" + 
			"000001000100272736AD6E5F9586BAC2D531EABC3ACC666C2F8EC879FA94F8" +
			"F7B0327D2FF2ED523448F83C3D5C5DD2DFC7BC99C5286B2C125117BF5CBE242" + 
			"B9D41750732B2BDFFE649C6EFB8E5526D526FDD130095ECDB7BF210809C6CDA" + 
			"D8824FAA9AC0310AC3CBA2AA0523567B2DFA7FE250B30FACBD62D4EC99B94AC4" +
			"7C7D3B28F1F6E4C8")]
		public DataTable GetSchema()
		{
			// Guards against calls made before assignment or after Dispose.
			if(this.dbConnection == null)
			{
				throw new System.InvalidOperationException("The DbConnection is not initialized.");
			}

			return this.dbConnection.GetSchema();
		}

		[StrongNameIdentityPermissionAttribute(SecurityAction.InheritanceDemand, 
			PublicKey="0024000004800000940000000602000000240000525341310004" + 
			"000001000100272736AD6E5F9586BAC2D531EABC3ACC666C2F8EC879FA94F8" +
			"F7B0327D2FF2ED523448F83C3D5C5DD2DFC7BC99C5286B2C125117BF5CBE242" + 
			"B9D41750732B2BDFFE649C6EFB8E5526D526FDD130095ECDB7BF210809C6CDA" + 
			"D8824FAA9AC0310AC3CBA2AA0523567B2DFA7FE250B30FACBD62D4EC99B94AC4" +
			"7C7D3B28F1F6E4C8")]
		public DataTable GetSchema(string collectionName)
		{
			// Forwards with no restriction values, so it reuses the null check in the two-argument
			// overload.
			return this.GetSchema(collectionName, null);
		}

		[StrongNameIdentityPermissionAttribute(SecurityAction.InheritanceDemand, 
			PublicKey="0024000004800000940000000602000000240000525341310004" + 
			"000001000100272736AD6E5F9586BAC2D531EABC3ACC666C2F8EC879FA94F8" +
			"F7B0327D2FF2ED523448F83C3D5C5DD2DFC7BC99C5286B2C125117BF5CBE242" + 
			"B9D41750732B2BDFFE649C6EFB8E5526D526FDD130095ECDB7BF210809C6CDA" + 
			"D8824FAA9AC0310AC3CBA2AA0523567B2DFA7FE250B30FACBD62D4EC99B94AC4" +
			"7C7D3B28F1F6E4C8")]
		public DataTable GetSchema(string collectionName, string[] restrictionValues)
		{
			if(this.dbConnection == null)
			{
				throw new System.InvalidOperationException("The DbConnection is not initialized.");
			}

			// Restriction values pass through unchanged, and the provider defines their meaning
			// and order.
			return this.dbConnection.GetSchema(collectionName, restrictionValues);
		}

#endregion Public Methods

#region Public Properties
		
		public DbConnection DbConnection
		{ 
			get
			{
				return this.dbConnection;
			}
			set
			{
				// No validation is done, so assigning null has the same effect as Dispose.
				this.dbConnection = value;
			}
		}
#endregion
	}
}
