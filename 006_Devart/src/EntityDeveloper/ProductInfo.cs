/*
 * Exposes fixed product strings, locates a shared folder under the machine-wide common program
 * files directory, opens the configuration file kept there, and picks registry key paths according
 * to StartupInfo.Is64Bit.
 */
namespace EntityDeveloper
{
	using System;
	using System.Configuration;
	using System.IO;

	public class ProductInfo
	{
		public const string Version = "7.2.10.0";

		#region Version properties

		public const string ProductName = "Entity Developer";
		public const string Copyright = "Copyright © 2008-2024 Devart. All rights reserved.";

		#endregion Version properties

		public static string GetCommonDirectory()
		{
		  return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), @"Devart\EntityDeveloper");
		}

		public static Configuration OpenConfiguration()
		{
			string directory = GetCommonDirectory();
			// OpenMappedExeConfiguration reads the named file rather than the calling process's
			// own config, and ConfigurationUserLevel.None merges in no per-user settings.
			return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(directory, "EntityDeveloper.exe.config") }, ConfigurationUserLevel.None);
		}

		public static string ProductRegKey
		{
			get
			{
				// WOW6432Node is the branch that holds 32-bit program keys on 64-bit Windows; the
				// two properties below make the same choice.
				if (StartupInfo.Is64Bit)
					return "Software\\WOW6432Node\\Devart\\Entity Developer";
				else
					return "Software\\Devart\\Entity Developer";
			}
		}

		public static string InstalledProductsRegKey    
		{   
			get    
			{   
				// Unlike ProductRegKey, these paths end with a backslash, so a subkey name can be
				// appended directly.
				if (StartupInfo.Is64Bit)
					return @"SOFTWARE\WOW6432Node\Devart\Installed Products\dotConnect\";
				else
					return @"SOFTWARE\Devart\Installed Products\dotConnect\";
			}
		}

		public static string InstalledProductsNet2RegKey    
		{   
			get    
			{   
				if (StartupInfo.Is64Bit)
					return @"SOFTWARE\WOW6432Node\Devart\Installed Products\dotConnect\Net2\";
				else
					return @"SOFTWARE\Devart\Installed Products\dotConnect\Net2\";
			}
		}
	}
}
