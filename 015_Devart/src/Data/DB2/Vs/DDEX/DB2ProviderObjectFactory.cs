/*
 * Supplies the IDE data tools with DB2 versions of the connection UI control, the connection
 * properties and the connection support objects. Every other requested type is passed to the
 * ADO.NET base factory.
 */
using System;
using Microsoft.VisualStudio.Data.AdoDotNet;
using Microsoft.VisualStudio.Data;
using System.Runtime.InteropServices;

namespace Devart.Data.DB2.Vs.DDEX
{
	[GuidAttribute("455B538B-0875-491C-901D-23478C6627B6")]
	class DB2ProviderObjectFactory : AdoDotNetProviderObjectFactory
	{
		#region Constructors

		public DB2ProviderObjectFactory()
		{
		}
		#endregion Constructors

		#region Methods

		public override object CreateObject(Type objType)
		{
			if (objType == typeof(DataConnectionUIControl))
				return new DB2ConnectionUIControl();
			else if (objType == typeof(DataConnectionProperties))
				return new DB2ConnectionProperties();
			else if (objType == typeof(DataConnectionSupport))
				return new DB2ConnectionSupport();
			else
				return base.CreateObject(objType);
		}
		#endregion Methods
	}
}
