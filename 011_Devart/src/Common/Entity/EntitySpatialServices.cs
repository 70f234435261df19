/*
 * Abstract base for a pluggable spatial-type service, with a process-wide default instance set
 * through SetDefault. Callers check HasDefault before using Default, which throws when nothing is
 * registered. Subclasses describe the spatial CLR types, DbType and SRID handling, and say which
 * provider values they accept. Base virtuals supply defaults: no EDM conversion function names,
 * extended names falling back to the simple ones, and an identity conversion to the database
 * value.
 */
using System;
using System.ComponentModel;
using System.Data;
using JetBrains.Annotations;

namespace Devart.Common.Entity
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class EntitySpatialServices
	{
		/// <summary>
		/// Plain static field with no locking; the last SetDefault call wins, and passing null
		/// unregisters the service.
		/// </summary>
		private static EntitySpatialServices defaultServices;

		[NotNull]
		internal abstract string SpatialServiceName
		{
			get;
		}

		internal abstract bool SqlTransformationNeeded
		{
			get;
		}

		internal abstract DbType DbType
		{
			get;
		}

		internal abstract bool UseWkbComparison
		{
			get;
		}

		[CanBeNull]
		public abstract Type GeographyType
		{
			get;
		}

		[CanBeNull]
		public abstract Type GeometryType
		{
			get;
		}

		public abstract int GetSridFromProviderValue([NotNull] object providerValue);

		public abstract bool IsAllowedClrType([NotNull] Type type);

		protected abstract bool ProviderValueTypeSupported([CanBeNull] object providerValue);

		internal abstract SridHandling SridValueHandling
		{
			get;
		}

		protected EntitySpatialServices()
		{
		}

		static EntitySpatialServices()
		{
		}

		internal static EntitySpatialServices Default
		{
			get
			{
				// HasDefault lets callers skip spatial handling without catching this exception.
				if (defaultServices == null)
				{
					throw new NotSupportedException("NetTopologySuite spatial service is not registered.");
				}
				return defaultServices;
			}
		}

		public static void SetDefault(EntitySpatialServices spatialServices)
		{
			defaultServices = spatialServices;
		}

		internal static bool HasDefault
		{
			get
			{
				return defaultServices != null;
			}
		}

		internal virtual string FromProviderValueAsSimpleValueEdmFunction
		{
			get
			{
				return null;
			}
		}

		internal virtual string FromProviderValueAsExtendedValueEdmFunction
		{
			// Without an override the extended form uses the same function name as the simple
			// form, which is null by default.
			get
			{
				return FromProviderValueAsSimpleValueEdmFunction;
			}
		}

		internal virtual string SimpleValueToProviderValueEdmFunction
		{
			get
			{
				return null;
			}
		}

		internal virtual string ExtendedValueToProviderValueEdmFunction
		{
			get
			{
				return SimpleValueToProviderValueEdmFunction;
			}
		}

		public bool IsAllowedProviderValue(object providerValue)
		{
			return ProviderValueTypeSupported(providerValue);
		}

		protected void ThrowIfProviderValueNull(object providerValue)
		{
			// The null test is virtual, so a subclass can treat provider-specific null values as
			// null too.
			if (ProviderValueTypeIsNull(providerValue))
			{
				throw new ArgumentNullException("providerValue");
			}
		}

		protected virtual bool ProviderValueTypeIsNull(object providerValue)
		{
			return providerValue == null;
		}

		protected virtual void CheckProviderValueType(object providerValue)
		{
			if (!ProviderValueTypeSupported(providerValue))
			{
				// Reports both the service name and the full CLR type name of the rejected value.
				throw new InvalidOperationException(string.Format("{0} provider value checking failed. Unexpected provider value type '{1}'.", SpatialServiceName, providerValue.GetType().FullName));
			}
		}

		protected internal virtual object ConvertToDbValue(object spatialValue)
		{
			return spatialValue;
		}

		protected internal virtual bool SupportsNativeExtendedValue
		{
			get
			{
				return false;
			}
		}
	}
}
