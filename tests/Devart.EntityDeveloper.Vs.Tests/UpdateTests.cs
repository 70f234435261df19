/* The update check reads when it last ran from the options, and the installed editions are read
   from the registry. */
namespace Devart.EntityDeveloper.Vs.Tests
{
	using System;
	using Devart.Shell;
	using Microsoft.Win32;
	using global::EntityDeveloper;
	using Xunit;

	public class UpdateTests
	{
		[Fact]
		public void UpdateCheckAndEditionsReadTheirSettings()
		{
			string lastCheck = DateTime.Now.AddDays(-2).ToShortDateString();
			ServiceManager.Options.SetValue("GeneralOptions", "LastCheckUpdates", lastCheck);
			EdUpdateHelper.CheckUpdatesStartup(EdProductInfo.Instance);
			// Checked two days ago: no new check, so the date stays.
			Assert.Equal(lastCheck, ServiceManager.Options.GetValue("GeneralOptions", "LastCheckUpdates"));

			string key = ProductInfo.InstalledProductsNet2RegKey + "EntityDeveloper";
			Registry.LocalMachine.CreateSubKey(key + @"\Professional").Close();
			Registry.LocalMachine.CreateSubKey(key + @"\dotConnect for DB2 Professional").Close();
			try
			{
				StartupInfo.IsUnderVs = true;
				var editions = (EdUpdateHelper.EntityDeveloperEditions)EdUpdateHelper.GetInstalledEditions();
				Assert.Equal(EdUpdateHelper.EntityDeveloperEditions.Professional | EdUpdateHelper.EntityDeveloperEditions.dcDB2Professional, editions);
			}
			finally
			{
				Registry.LocalMachine.DeleteSubKeyTree(key, false);
			}
		}
	}
}
