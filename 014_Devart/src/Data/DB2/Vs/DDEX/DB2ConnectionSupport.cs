/*
 * Supplies the DB2 data services the IDE requests from a connection, and sets up the dialog shown
 * when opening fails. GetServiceImpl creates view support, object support, resolver, converter and
 * comparer once per instance and caches them in fields. Data source information is built anew on
 * every request, and unknown service types fall through to the base. ConfigureForm gives the
 * connect dialog a fresh UI control and an empty property set, which the form fills from the
 * current connection string.
 */
using System;
using Microsoft.VisualStudio.Data;
using Devart.Common.Vs.DDEX;
using DataObjectSupport = Microsoft.VisualStudio.Data.DataObjectSupport;

namespace Devart.Data.DB2.Vs.DDEX
{

internal class DB2ConnectionSupport : PromptingConnectionSupport
{
  #region Constructor

	public DB2ConnectionSupport()
		: base("Devart.Data.DB2")
	{
	}

  #endregion
  
	protected override void ConfigureForm(ConnectForm form)
	{
		form.BindConnectionUi(this, new DB2ConnectionUIControl(), new DB2ConnectionProperties());
	}

	protected override object GetServiceImpl(Type serviceType)
	{ 
		if (serviceType == typeof(DataViewSupport))
		{ 
			// Created on the first request, then the same instance is returned for every later
			// one.
			if (viewSupport == null)
				viewSupport = new DB2DataViewSupport();
			return viewSupport;
		}
		else if (serviceType == typeof(DataObjectSupport))
		{ 
			if (objectSupport == null)
				objectSupport = new DB2DataObjectSupport();
			return objectSupport;
		}
		else if (serviceType == typeof(DataSourceInformation))
		{
			// Not cached, so each request gets a new object; Site as DataConnection passes null
			// when the site is not a DataConnection.
			return new DB2DataSourceInformation(Site as DataConnection);
		}
		else if (serviceType == typeof(DataObjectIdentifierResolver))
		{
			if (objectIdentifierResolver == null)
				objectIdentifierResolver = new DB2DataObjectIdentifierResolver(Site as DataConnection);
			return objectIdentifierResolver;
		}
		else if (serviceType == typeof(DataObjectIdentifierConverter))
		{
			if (objectIdentifierConverter == null)
				objectIdentifierConverter = new DB2DataObjectIdentifierConverter(Site as DataConnection);
			return objectIdentifierConverter;
		}
		else if (serviceType == typeof(DataObjectItemComparer))
		{
			if (objectIdentifierComparer == null)
				objectIdentifierComparer = new DB2DataObjectItemComparer(Site as DataConnection);
			return objectIdentifierComparer;
		}
		else
			return base.GetServiceImpl(serviceType);
	}
  
  protected override DataSourceInformation CreateDataSourceInformation()
  {
    return new DB2DataSourceInformation(Site as DataConnection);
  }
  
  /// <summary>
  /// Returns a new converter on each call, separate from the instance cached for the service
  /// request.
  /// </summary>
  protected override DataObjectIdentifierConverter CreateObjectIdentifierConverter()
  {
    return new DB2DataObjectIdentifierConverter(Site as DataConnection);
  }
  
  private DataViewSupport viewSupport;
  private DataObjectSupport objectSupport;
  private DataObjectIdentifierResolver objectIdentifierResolver;
  private DataObjectIdentifierConverter objectIdentifierConverter;
  private DB2DataObjectItemComparer objectIdentifierComparer;
}
}
