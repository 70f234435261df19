/*
 * Reads the compiled licence resource (*.licenses) of a module as the licence information dialog
 * checks it: the resource is the framework's serialized design-time licence context, a pair of
 * the module name and a table of licence keys by type name. Finding the key saved for the
 * provider's connection class gives status 0; it is then validated by LicenseChecker. Nothing here
 * makes a key.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Devart.Common
{
  internal class CRLicenseProvider
  {
    public static readonly CRLicenseProvider SingletonInstance = new CRLicenseProvider();

    /// <summary>
    /// Returns 0 and the saved key with the module name the resource was made for, 1 when the
    /// resource has no key for the type, 2 when it cannot be read or was made for another module.
    /// </summary>
    public int GetLicenseAssemblyName(Stream stream, string assemblyFileName, string typeName, out string licenseAssemblyName, out string licenseProjectName)
    {
      licenseAssemblyName = null;
      licenseProjectName = null;
      object[] content;
      try {
        content = new BinaryFormatter().Deserialize(stream) as object[];
      }
      catch {
        return 2;
      }
      if (content == null || content.Length < 2 || !(content[1] is Hashtable))
        return 2;
      licenseProjectName = content[0] as string;
      if (licenseProjectName != null && assemblyFileName != null && string.Compare(licenseProjectName, assemblyFileName, true) != 0)
        return 2;
      string fullName = typeName.Split(',')[0].Trim();
      foreach (DictionaryEntry entry in (Hashtable)content[1]) {
        string key = entry.Key as string;
        if (key != null && key.Split(',')[0].Trim() == fullName) {
          licenseAssemblyName = entry.Value as string;
          return 0;
        }
      }
      return 1;
    }
  }
}
