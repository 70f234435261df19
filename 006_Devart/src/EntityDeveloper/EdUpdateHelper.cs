/*
 * Checks for a newer release at most once every 7 days, runs the network query on a
 * BackgroundWorker and reports the reply on completion. CheckUpdatesStartup reads the last-check
 * date stored under GeneralOptions. CheckUpdates writes today's date before it starts the worker,
 * so a check that fails also waits another 7 days. DoWork collects product data and the bit mask
 * from GetInstalledEditions, passes them to HttpHandler.GetLatestVersion and stores the reply
 * string in e.Result. RunWorkerCompleted parses that reply as a Version and opens
 * CheckProductVersionsForm only when it is newer than the running product; errors go to the error
 * list or a message box.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Utils;
using EntityDeveloper.Dialogs;
using Devart.Shell.Options;
using Microsoft.Win32;

namespace EntityDeveloper
{
	internal class EdUpdateHelper
	{
		/// <summary>
		/// Each member is a single bit, so GetInstalledEditions can OR any set of installed
		/// editions into one long mask; the registry names that map to each bit are listed in
		/// GetInstalledEditions.
		/// </summary>
		[Flags]
		internal enum EntityDeveloperEditions : long
		{
			Professional = 0x01,
			NHibernate = 0x02,
			EntityFramework = 0x04,
			LINQtoSQL = 0x08,
			Trial = 0x10,
			Express = 0x20,

			LinqConnectProfessional = 0x40,
			LinqConnectTrial = 0x80,
			LinqConnectStandard = 0x100,
			LinqConnectExpress = 0x200,
			LinqConnectWindowsPhone = 0x400,
			LinqConnectWindowsPhoneTrial = 0x800,
			LinqConnectSilverlight = 0x1000,
			LinqConnectSilverlightTrial = 0x2000,
			LinqConnectMetro = 0x4000,
			LinqConnectMetroTrial = 0x8000,

			dcMySQLProfessional = 0x10000,
			dcMySQLTrial = 0x20000,
			dcOracleProfessional = 0x40000,
			dcOracleTrial = 0x80000,
			dcPostgreSQLProfessional = 0x100000,
			dcPostgreSQLTrial = 0x200000,
			dcSQLiteProfessional = 0x400000,
			dcSQLiteTrial = 0x800000,

			dcSalesforceProfessional = 0x1000000,
			dcSalesforceTrial = 0x2000000,
			dcDB2Professional = 0x4000000,
			dcDB2Trial = 0x8000000,
			dcZohoProfessional = 0x10000000,
			dcZohoTrial = 0x20000000,
			dcSugarProfessional = 0x40000000,
			dcSugarTrial = 0x80000000,

			dcDynamicsProfessional = 0x100000000,
			dcDynamicsTrial = 0x200000000,
			dcMailChimpProfessional = 0x400000000,
			dcMailChimpTrial = 0x800000000,
			dcMagentoProfessional = 0x1000000000,
			dcMagentoTrial = 0x2000000000,
			dcExactTargetProfessional = 0x4000000000,
			dcExactTargetTrial = 0x8000000000,

			dcFreshBooksProfessional = 0x10000000000,
			dcFreshBooksTrial = 0x20000000000,
			dcQuickBooksProfessional = 0x40000000000,
			dcQuickBooksTrial = 0x80000000000,
			dcBigcommerceProfessional = 0x100000000000,
			dcBigcommerceTrial = 0x200000000000,
			dcBigQueryProfessional = 0x400000000000,
			dcBigQueryTrial = 0x800000000000,

			/// <summary>
			/// long.MinValue is the sign bit, so any mask that includes it is negative as a long;
			/// for example, Professional outside Visual Studio gives long.MinValue | 1 =
			/// -9223372036854775807.
			/// </summary>
			StandaloneIde = long.MinValue,
		}

		public static void CheckUpdatesStartup(IProductInfo productInfo)
		{
			bool enablecheck = true;
			// CheckUpdates stores this value as a short date string in the current culture.
			string strupdate = (string)ServiceManager.Options.GetValue("GeneralOptions", "LastCheckUpdates");
			if (!string.IsNullOrEmpty(strupdate))
			{
				DateTime? checkupdate = null;
				try
				{
					// Parse uses the current culture, the same one ToShortDateString wrote with;
					// text it cannot read raises FormatException, which leaves checkupdate null so
					// the check runs.
					checkupdate = DateTime.Parse(strupdate);
				}
				catch (FormatException)
				{
				}
				if (checkupdate.HasValue)
				{
					// The stored date has no time part and parses as midnight, so a check made at
					// any hour on day D runs again from midnight of day D+7; a stored date in the
					// future gives a negative delta and also skips the check.
					TimeSpan delta = DateTime.Now - checkupdate.Value;
					// If last check was performed 7 days ago then do check and not before.
					if (delta < TimeSpan.FromDays(7))
					{
						enablecheck = false;
					}
				}
			}
			if (enablecheck)
				CheckUpdates();
		}

		private static void CheckUpdates()
		{
			// The date is written before the worker starts, so an error still counts as a check;
			// the warning text below depends on this.
			ServiceManager.Options.SetValue("GeneralOptions", "LastCheckUpdates", DateTime.Now.ToShortDateString());
			BackgroundWorker backgroundWorker = new BackgroundWorker();
			backgroundWorker.DoWork += backgroundWorker_DoWork;
			backgroundWorker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;
			backgroundWorker.RunWorkerAsync();
		}

		static void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Returns without any UI once the shell is unloading.
			if (e.Cancelled || ServiceManager.IsUnloading)
				return;

			// e.Error holds any exception thrown in DoWork; e.Result must not be read in that case
			// because BackgroundWorker throws on access, which is why the Result is read only in
			// the else branch.
			if (e.Error != null)
			{
				// Prefers a warning in the error list and falls back to a message box captioned
				// with the product's version caption string.
				if (ServiceManager.ErrorList != null)
				{
					StringBuilder str = new StringBuilder(e.Error.Message);
					str.AppendLine();
					str.AppendLine("The next update check will be done in 7 days.");
					Error err = new Error(null, ErrorCategory.Warning, str.ToString(), string.Empty, new TextSpan());
					ServiceManager.ErrorList.Add(err);
				}
				else
					ServiceManager.Messages.ShowError(ServiceManager.MainWindow, e.Error.Message, ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.CaptionVersion));
			}
			else
			{
				string result = (string)e.Result;
				// The Version constructor throws on a null or malformed reply; such a reply is
				// ignored here, since it is not reported through e.Error.
				Version ver;
				try
				{
					ver = new Version(result);
				}
				catch (Exception)
				{
					return;
				}
				// Version compares component by component, so a reply of 6.10.0 is newer than a
				// running 6.9.5; an equal or older reply shows nothing.
				if (ver.CompareTo(ServiceManager.Shell.ProductInfo.Version) >	0)
				{
					// The dialog is modal over the main window and is not given the version that
					// was read.
					CheckProductVersionsForm form = new CheckProductVersionsForm();
					form.ShowDialog(ServiceManager.MainWindow);
				}
			}
		}

		/// <summary>
		/// Runs on a worker thread; any exception thrown here, including one from the HTTP call,
		/// reaches RunWorkerCompleted as e.Error.
		/// </summary>
		static void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			// When the shell is not a ShellBase, ProductID is sent as null.
			ShellBase shell = ServiceManager.Shell as ShellBase;
			ILaysenseInfo lastinfo = ServiceManager.Shell.ProductInfo as ILaysenseInfo;
			// True only when the product info implements ILaysenseInfo and its status is anything
			// but Deny.
			bool lsactivated = lastinfo != null && lastinfo.LaysenseStatus != LaysenseStatus.Deny;

			string url = ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.UpdateVersionsUrl);
			HttpHandler html = new HttpHandler();
			// The edition mask is sent as its decimal text; under Visual Studio with Professional
			// and Trial installed that is 0x01 | 0x10 = 17.
			e.Result = html.GetLatestVersion(url,
				ServiceManager.Shell.ProductInfo.BuildType, ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.ShortProductName), ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.LastKey),
				lsactivated, ServiceManager.Shell.LocaleInfo, ServiceManager.Shell.ProductInfo.Version.ToString(), shell != null ? shell.ProductID : null, GetInstalledEditions().ToString());
		}

		/// <summary>
		/// Builds the edition mask from the subkey names under the EntityDeveloper key of the
		/// installed-products registry path; names that match no edition are ignored and repeated
		/// names are harmless because OR is idempotent.
		/// </summary>
		public static long GetInstalledEditions()
		{
			RegistryKey vsKey = null;
			// Outside Visual Studio the mask starts with only the StandaloneIde sign bit set;
			// under Visual Studio it starts at 0.
			EntityDeveloperEditions editions = (EntityDeveloperEditions)(StartupInfo.IsUnderVs ? 0 : long.MinValue);
			try
			{
				// Opened read-only; when the key is absent the mask keeps its start value.
				vsKey = Registry.LocalMachine.OpenSubKey(ProductInfo.InstalledProductsNet2RegKey + @"EntityDeveloper", false);
				if (vsKey != null)
				{
					string[] keys = vsKey.GetSubKeyNames();
					if (keys != null && keys.Length > 0)
					{
						foreach (string subKey in keys)
						{
							// Names are compared in lower case, so registry casing does not
							// matter; both Entity Framework and Entity Framework Core set the same
							// EntityFramework bit.
							if (subKey.ToLowerInvariant() == "professional")
								editions |= EntityDeveloperEditions.Professional;
							else if (subKey.ToLowerInvariant() == "nhibernate")
								editions |= EntityDeveloperEditions.NHibernate;
							else if (subKey.ToLowerInvariant() == "entity framework")
								editions |= EntityDeveloperEditions.EntityFramework;
							else if (subKey.ToLowerInvariant() == "entity framework core")
								editions |= EntityDeveloperEditions.EntityFramework;
							else if (subKey.ToLowerInvariant() == "linq to sql")
								editions |= EntityDeveloperEditions.LINQtoSQL;
							else if (subKey.ToLowerInvariant() == "trial")
								editions |= EntityDeveloperEditions.Trial;
							else if (subKey.ToLowerInvariant() == "express")
								editions |= EntityDeveloperEditions.Express;
							else if (subKey.ToLowerInvariant() == "linqconnect professional")
								editions |= EntityDeveloperEditions.LinqConnectProfessional;
							else if (subKey.ToLowerInvariant() == "linqconnect trial")
								editions |= EntityDeveloperEditions.LinqConnectTrial;
							else if (subKey.ToLowerInvariant() == "linqconnect standard")
								editions |= EntityDeveloperEditions.LinqConnectStandard;
							else if (subKey.ToLowerInvariant() == "linqconnect express")
								editions |= EntityDeveloperEditions.LinqConnectExpress;
							else if (subKey.ToLowerInvariant() == "linqconnect windows phone")
								editions |= EntityDeveloperEditions.LinqConnectWindowsPhone;
							else if (subKey.ToLowerInvariant() == "linqconnect windows phone trial")
								editions |= EntityDeveloperEditions.LinqConnectWindowsPhoneTrial;
							else if (subKey.ToLowerInvariant() == "linqconnect silverlight")
								editions |= EntityDeveloperEditions.LinqConnectSilverlight;
							else if (subKey.ToLowerInvariant() == "linqconnect silverlight trial")
								editions |= EntityDeveloperEditions.LinqConnectSilverlightTrial;
							else if (subKey.ToLowerInvariant() == "linqconnect metro")
								editions |= EntityDeveloperEditions.LinqConnectMetro;
							else if (subKey.ToLowerInvariant() == "linqconnect metro trial")
								editions |= EntityDeveloperEditions.LinqConnectMetroTrial;
							else if (subKey.ToLowerInvariant() == "dotconnect for mysql professional")
								editions |= EntityDeveloperEditions.dcMySQLProfessional;
							else if (subKey.ToLowerInvariant() == "dotconnect for mysql trial")
								editions |= EntityDeveloperEditions.dcMySQLTrial;
							else if (subKey.ToLowerInvariant() == "dotconnect for oracle professional")
								editions |= EntityDeveloperEditions.dcOracleProfessional;
							else if (subKey.ToLowerInvariant() == "dotconnect for oracle trial")
								editions |= EntityDeveloperEditions.dcOracleTrial;
							else if (subKey.ToLowerInvariant() == "dotconnect for postgresql professional")
								editions |= EntityDeveloperEditions.dcPostgreSQLProfessional;
							else if (subKey.ToLowerInvariant() == "dotconnect for postgresql trial")
								editions |= EntityDeveloperEditions.dcPostgreSQLTrial;
							else if (subKey.ToLowerInvariant() == "dotconnect for sqlite professional")
								editions |= EntityDeveloperEditions.dcSQLiteProfessional;
							else if (subKey.ToLowerInvariant() == "dotconnect for sqlite trial")
								editions |= EntityDeveloperEditions.dcSQLiteTrial;
							else if (subKey.ToLowerInvariant() == "dotconnect for db2 professional")
								editions |= EntityDeveloperEditions.dcDB2Professional;
							else if (subKey.ToLowerInvariant() == "dotconnect for db2 trial")
								editions |= EntityDeveloperEditions.dcDB2Trial;
							else if (subKey.ToLowerInvariant() == "dotconnect for salesforce professional")
								editions |= EntityDeveloperEditions.dcSalesforceProfessional;
							else if (subKey.ToLowerInvariant() == "dotconnect for salesforce trial")
								editions |= EntityDeveloperEditions.dcSalesforceTrial;
							else if (subKey.ToLowerInvariant() == "dotconnect for zoho professional")
								editions |= EntityDeveloperEditions.dcZohoProfessional;
							else if (subKey.ToLowerInvariant() == "dotconnect for zoho trial")
								editions |= EntityDeveloperEditions.dcZohoTrial;
							else if (subKey.ToLowerInvariant() == "dotconnect for sugar professional")
								editions |= EntityDeveloperEditions.dcSugarProfessional;
							else if (subKey.ToLowerInvariant() == "dotconnect for sugar trial")
								editions |= EntityDeveloperEditions.dcSugarTrial;
							else if (subKey.ToLowerInvariant() == "dotconnect for dynamics professional")
								editions |= EntityDeveloperEditions.dcDynamicsProfessional;
							else if (subKey.ToLowerInvariant() == "dotconnect for dynamics trial")
								editions |= EntityDeveloperEditions.dcDynamicsTrial;
							else if (subKey.ToLowerInvariant() == "dotconnect for mailchimp professional")
								editions |= EntityDeveloperEditions.dcMailChimpProfessional;
							else if (subKey.ToLowerInvariant() == "dotconnect for mailchimp trial")
								editions |= EntityDeveloperEditions.dcMailChimpTrial;
							else if (subKey.ToLowerInvariant() == "dotconnect for magento professional")
								editions |= EntityDeveloperEditions.dcMagentoProfessional;
							else if (subKey.ToLowerInvariant() == "dotconnect for magento trial")
								editions |= EntityDeveloperEditions.dcMagentoTrial;
							else if (subKey.ToLowerInvariant() == "dotconnect for exacttarget professional")
								editions |= EntityDeveloperEditions.dcExactTargetProfessional;
							else if (subKey.ToLowerInvariant() == "dotconnect for exacttarget trial")
								editions |= EntityDeveloperEditions.dcExactTargetTrial;
							else if (subKey.ToLowerInvariant() == "dotconnect for freshbooks professional")
								editions |= EntityDeveloperEditions.dcFreshBooksProfessional;
							else if (subKey.ToLowerInvariant() == "dotconnect for freshbooks trial")
								editions |= EntityDeveloperEditions.dcFreshBooksTrial;
							else if (subKey.ToLowerInvariant() == "dotconnect for quickbooks professional")
								editions |= EntityDeveloperEditions.dcQuickBooksProfessional;
							else if (subKey.ToLowerInvariant() == "dotconnect for quickbooks trial")
								editions |= EntityDeveloperEditions.dcQuickBooksTrial;
							else if (subKey.ToLowerInvariant() == "dotconnect for bigcommerce professional")
								editions |= EntityDeveloperEditions.dcBigcommerceProfessional;
							else if (subKey.ToLowerInvariant() == "dotconnect for bigcommerce trial")
								editions |= EntityDeveloperEditions.dcBigcommerceTrial;
							else if (subKey.ToLowerInvariant() == "dotconnect for bigquery professional")
								editions |= EntityDeveloperEditions.dcBigQueryProfessional;
							else if (subKey.ToLowerInvariant() == "dotconnect for bigquery trial")
								editions |= EntityDeveloperEditions.dcBigQueryTrial;
						}
					}
				}
			}
			catch
			{
				// Any failure, such as denied registry access, yields 0 and also drops the
				// StandaloneIde bit, so the result cannot be told apart from no editions under
				// Visual Studio.
				return 0;
			}
			finally
			{
				// Runs on every exit path, including the return in the catch block, so the key
				// handle is always released.
				if (vsKey != null)
					vsKey.Close();
			}
			return (long)editions;
		}
	}
}
