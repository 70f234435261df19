/*
 * Shared configuration helpers of the ASP.NET providers: reads and removes the provider attributes
 * from the configuration collection, resolves connection string names from the configuration file
 * and rejects attributes that no provider understood.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Configuration.Provider;
using System.Globalization;
using System.Web.Hosting;

namespace Devart.Common.Web.Providers
{
  public static class DbCorehelper
  {
    /// <summary>
    /// Reads and removes "connectionStringName" and returns the connection string of that name
    /// from the configuration file. A missing name or entry throws a ProviderException.
    /// </summary>
    public static string ExtractConnectionString(NameValueCollection config)
    {
      string name = config["connectionStringName"];
      config.Remove("connectionStringName");
      if (string.IsNullOrEmpty(name))
        throw new ProviderException("The attribute 'connectionStringName' is missing or empty.");

      ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[name];
      if (settings == null || string.IsNullOrEmpty(settings.ConnectionString))
        throw new ProviderException(String.Format(CultureInfo.InvariantCulture, "The connection name '{0}' was not found in the applications configuration or the connection string is empty.", name));

      return settings.ConnectionString;
    }

    /// <summary>
    /// A name found among the configured connection strings gives that connection string; any
    /// other value is taken as the connection string itself.
    /// </summary>
    public static string ResolveConnectionString(string nameOrConnectionString)
    {
      if (string.IsNullOrEmpty(nameOrConnectionString))
        return nameOrConnectionString;

      ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[nameOrConnectionString];
      return settings != null ? settings.ConnectionString : nameOrConnectionString;
    }

    /// <summary>
    /// Every provider removes the attributes it reads, so anything left over is unknown and
    /// throws. The first remaining key is named in the message.
    /// </summary>
    /// <summary>
    /// The start of every provider's Initialize: a null config throws, an empty name becomes the
    /// provider's default name, and an empty description is replaced by its default description.
    /// Returns the name to hand to the base Initialize.
    /// </summary>
    public static string InitializeNameAndDescription(string name, NameValueCollection config, string defaultName, string defaultDescription)
    {
      if (config == null)
        throw new ArgumentNullException("config");
      if (string.IsNullOrEmpty(name))
        name = defaultName;
      if (string.IsNullOrEmpty(config["description"]))
      {
        config.Remove("description");
        config.Add("description", defaultDescription);
      }
      return name;
    }

    public static void ProcessUnrecognizedAttribute(NameValueCollection config)
    {
      if (config.Count > 0)
      {
        string key = config.GetKey(0);
        if (!string.IsNullOrEmpty(key))
          throw new ProviderException(String.Format(CultureInfo.InvariantCulture, "Attribute not recognized '{0}'", key));
      }
    }

    /// <summary>
    /// The virtual path of the hosting application, or "/" outside a hosted application.
    /// </summary>
    public static string GetDefaultAppName()
    {
      string appName = HostingEnvironment.ApplicationVirtualPath;
      return string.IsNullOrEmpty(appName) ? "/" : appName;
    }

    /// <summary>
    /// Reads and removes the application name; it may be at most 256 characters long.
    /// </summary>
    public static string ExtractApplicationName(NameValueCollection config)
    {
      string appName = GetStringValue(config, "applicationName", GetDefaultAppName());
      if (appName.Length > 256)
        throw new ProviderException("The application name is too long.");
      return appName;
    }

    public static string GetStringValue(NameValueCollection config, string name, string defaultValue)
    {
      string value = config[name];
      config.Remove(name);
      return string.IsNullOrEmpty(value) ? defaultValue : value;
    }

    public static bool GetBooleanValue(NameValueCollection config, string name, bool defaultValue)
    {
      string value = config[name];
      config.Remove(name);
      if (value == null)
        return defaultValue;

      bool result;
      if (!bool.TryParse(value, out result))
        throw new ProviderException(String.Format(CultureInfo.InvariantCulture, "The value must be boolean (true or false) for property '{0}'.", name));
      return result;
    }

    /// <summary>
    /// Reads and removes an integer attribute; zero is accepted only when zeroAllowed is set and
    /// values above maxValueAllowed (when positive) throw.
    /// </summary>
    public static int GetIntValue(NameValueCollection config, string name, int defaultValue, bool zeroAllowed, int maxValueAllowed)
    {
      string value = config[name];
      config.Remove(name);
      if (value == null)
        return defaultValue;

      int result;
      if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) || result < 0 || (result == 0 && !zeroAllowed))
        throw new ProviderException(String.Format(CultureInfo.InvariantCulture, "The value must be a {0} integer for property '{1}'.", zeroAllowed ? "non-negative" : "positive", name));
      if (maxValueAllowed > 0 && result > maxValueAllowed)
        throw new ProviderException(String.Format(CultureInfo.InvariantCulture, "The value '{0}' can not be greater than '{1}' for property '{2}'.", result, maxValueAllowed, name));
      return result;
    }
  }
}
