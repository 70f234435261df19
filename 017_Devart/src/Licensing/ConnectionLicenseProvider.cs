/*
 * The licence provider of the connection classes. A licence key is looked up in the licence
 * context (the key compiled into the application from its licenses.licx) and then in the
 * registry, and LicenseChecker validates it for the assembly of the licensed type. No key gives
 * no licence (null, or LicenseException when exceptions are allowed); a key that fails gives a
 * LicenseErrorInfo whose c() says why, and a valid key one whose c() is null. ByteArrayDecoder
 * and PayloadCodec stand for the decoders of hidden strings: they do not decode, and give an
 * opaque text of the bytes instead.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace Devart.Common
{
  internal class ConnectionLicenseProvider : LicenseProvider
  {
    private static readonly ConnectionLicenseProvider instance = new ConnectionLicenseProvider();

    internal static ConnectionLicenseProvider a()
    {
      return instance;
    }

    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
    {
      string licenseKey = null;
      if (context != null)
      {
        try
        {
          licenseKey = context.GetSavedLicenseKey(type, null);
        }
        catch
        {
        }
      }
      if (string.IsNullOrEmpty(licenseKey))
      {
        try
        {
          string errorText;
          if (LicenseChecker.GetInstance().ReadRegistryLicense(out licenseKey, out errorText) != 0)
            licenseKey = null;
        }
        catch
        {
          licenseKey = null;
        }
      }
      if (string.IsNullOrEmpty(licenseKey))
      {
        if (allowExceptions)
          throw new LicenseException(type, instance);
        return null;
      }
      string assemblyName;
      string error;
      int status;
      try
      {
        status = LicenseChecker.GetInstance().ValidateForAssembly(licenseKey, type.Assembly, true, out assemblyName, out error);
      }
      catch (Exception e)
      {
        status = 2;
        error = e.Message;
      }
      if (status == 0)
        return new LicenseErrorInfo(licenseKey, null);
      string message = LicenseChecker.GetInstance().GetOptionalValue(status, error);
      if (string.IsNullOrEmpty(message))
        message = string.Format(CultureInfo.InvariantCulture, "The license key is not valid (code {0}).", status);
      return new LicenseErrorInfo(licenseKey, message);
    }
  }

  internal class LicenseErrorInfo : License
  {
    private readonly string licenseKey;
    private readonly string errorMessage;

    public LicenseErrorInfo(string licenseKey, string errorMessage)
    {
      this.licenseKey = licenseKey;
      this.errorMessage = errorMessage;
    }

    public override string LicenseKey
    {
      get { return licenseKey; }
    }

    /// <summary>
    /// Why the key was refused; null for a valid key.
    /// </summary>
    internal string c()
    {
      return errorMessage;
    }

    public override void Dispose()
    {
    }
  }

  /// <summary>
  /// Does not decode: returns the bytes as hex text.
  /// </summary>
  internal static class ByteArrayDecoder
  {
    internal static string b(byte[] data)
    {
      return OpaqueText.Of(data);
    }
  }

  /// <summary>
  /// Does not decode: returns the bytes as hex text.
  /// </summary>
  internal static class PayloadCodec
  {
    internal static string DecodeString(byte[] data)
    {
      return OpaqueText.Of(data);
    }
  }

  internal static class OpaqueText
  {
    internal static string Of(byte[] data)
    {
      if (data == null)
        return "";
      StringBuilder text = new StringBuilder("encoded:", 8 + data.Length * 2);
      foreach (byte value in data)
        text.Append(value.ToString("x2", CultureInfo.InvariantCulture));
      return text.ToString();
    }
  }
}
