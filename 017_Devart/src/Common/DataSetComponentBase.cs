/*
 * Toolbox item that puts a provider's data set on a design surface: it creates the data set that
 * the provider supplies and adds it to the designer's container.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing.Design;

namespace Devart.Common
{
	[Serializable]
	public abstract class DataSetComponentBase : ToolboxItem
	{
		protected DataSetComponentBase()
		{
		}

		protected DataSetComponentBase(Type toolType)
			: base(toolType)
		{
		}

		protected abstract string ProviderName();

		protected abstract string ProductName();

		protected abstract string RegistryKey();

		protected abstract DataSet CreateDataSet();

		/// <summary>
		/// The new data set is added to the host's container, which names and sites it.
		/// </summary>
		protected override IComponent[] CreateComponentsCore(IDesignerHost host)
		{
			DataSet dataSet = CreateDataSet();
			if (host != null)
				host.Container.Add(dataSet);
			return new IComponent[] { dataSet };
		}
	}
}
