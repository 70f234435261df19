/*
 * Builds and checks license keys. A base64 license is read from the default value of a registry
 * key under HKEY_CLASSES_ROOT, run through a shared BlockCipher, and checked against a header
 * signature, an 8-byte machine key derived from registry values, and an expiry stored as a double.
 * Runtime keys carry extra checks: an assembly name field, an optional list of allowed entry
 * files, and an optional key block that must match a seed pattern. CreateLicenseKey wraps the
 * registry license into such a runtime key, so its byte layout must stay in step with the runtime
 * branch of ValidateLicense. The static cipher, machineKey and installFlags are cached on first
 * use, and installFlags only holds a value once GetMachineKey has run.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using Devart.Cryptography;
using Microsoft.Win32;

namespace Devart.Common
{
  internal class LicenseChecker
  {
    /// <summary>
    /// Eight bytes computed once by GetMachineKey and then returned as is. Being static, it is
    /// shared by every instance.
    /// </summary>
    private static byte[] machineKey;
    /// <summary>
    /// Set by GetMachineKey: 4 on a 64-bit process, plus 1 or 2 for the registry path that gave the
    /// id, or plus 3 for the fallback key. CreateLicenseKey writes it to byte 27, and
    /// ValidateLicense compares it with header[18].
    /// </summary>
    private static byte installFlags;
    protected static LicenseChecker sharedInstance;
    /// <summary>
    /// Keyed once by GetCipher from GetCipherKey. Because the field is static, later overrides of
    /// GetCipherKey have no effect once it is set.
    /// </summary>
    private static BlockCipher cipher;

    protected static Encoding GetDefaultEncoding()
    {
      // ReadZeroTerminatedString decodes with this, so CreateLicenseKey also writes names with
      // Encoding.Default for them to compare equal.
      return Encoding.Default;
    }

    protected virtual byte[] GetCipherKey()
    {
      byte[] v = Encoding.ASCII.GetBytes("CIPHER-KEY-PLACEHOLDER");
      return v;
    }

    /// <summary>
    /// ValidateLicense requires the first bytes of the decoded header to equal these, byte for
    /// byte.
    /// </summary>
    protected virtual byte[] GetHeaderSignature()
    {
      byte[] v = new byte[]{0xE8, 0x2B, 0x55, 0xF4, 0xC8, 0x2B, 0x4D, 0xF0};
      return v;
    }

    /// <summary>
    /// Passed to PayloadCodec.DecodeString in ReadRegistryLicense to get the HKEY_CLASSES_ROOT
    /// subkey path.
    /// </summary>
    protected virtual byte[] GetClassesRootPath()
    {
      byte[] v = new byte[]{0x42, 0xE0, 0xEA, 0x11, 0x0B, 0x87, 0x72, 0x54, 0x7F, 
        0x6C, 0x64, 0x3C, 0x07, 0x86, 0xCC, 0x76, 0xB1, 0x67, 0x97, 0x4C, 0x4F, 0xCE, 
        0xC0, 0xDC, 0x12, 0xE2, 0x46, 0x27, 0x1C, 0xF6, 0xD1, 0x14, 0x3E, 0x26, 0x54, 
        0xD5, 0x09, 0x27, 0x53, 0xEF};
      return v;
    }

    /// <summary>
    /// After aag, bytes 0-1 of this seed give the length of the pattern that IsValidKeyBlock looks
    /// for, and the bytes from 2 onward are the pattern itself.
    /// </summary>
    protected virtual byte[] GetVerificationSeed() { 
      byte[] v = Encoding.ASCII.GetBytes("VERIFICATION-SEED-PLACEHOLDER");
      return v;
    }

    internal virtual string GetOptionalValue(int index, string defaultValue)
    {
      // Ignores both arguments and returns an empty string, not defaultValue.
      return "";
    }

    /// <summary>
    /// Returns null when the path is empty or the license file is missing, and an empty array when
    /// the file holds no names. Each line is reduced to its file-name part and trimmed, so "
    /// C:\app\My.exe" becomes "My.exe"; blank lines are dropped.
    /// </summary>
    internal string[] ReadFileNameList(string assemblyPath)
    {
      if (assemblyPath == null || assemblyPath == "")
      {
        return null;
      }

      string fileName = Path.Combine(Path.GetDirectoryName(assemblyPath), GetLicenseFileName());

      if (!File.Exists(fileName))
        return null;

      StreamReader sr = null;

      ArrayList list = new ArrayList();
      try
      {
        // With detectEncodingFromByteOrderMarks set to true, a byte order mark overrides ASCII.
        sr = new StreamReader(fileName, Encoding.ASCII, true, 512);

        string fn;

        while ((fn = sr.ReadLine()) != null)
        {

          fn = Path.GetFileName(fn).Trim();
          if (fn != "") list.Add(fn);
        }
      }
      finally
      {
        sr.Close();
      }

      return (string[])list.ToArray(typeof(string));
    }

    /// <summary>
    /// Returns 0 with a null block when there is no path or no key file, 0 with the first line that
    /// passes IsValidKeyBlock, or 2 when the file exists but no line passes. A line that is not
    /// base64 throws FormatException out of this method.
    /// </summary>
    protected int ReadValidKeyBlock(string assemblyPath, out byte[] keyBlock)
    {
      keyBlock = null;

      if (assemblyPath == null || assemblyPath == "")
        return 0;

      string fileName = Path.Combine(Path.GetDirectoryName(assemblyPath), GetKeyFileName());
      
      if (!File.Exists(fileName))
        return 0;

      StreamReader sr = null;

      string line = null;

      try
      {
        sr = new StreamReader(fileName, Encoding.ASCII, true, 512);

        while ((line = sr.ReadLine()) != null)
        {
          byte[] bytes = Convert.FromBase64String(line);

          if (IsValidKeyBlock(bytes))
          {
            keyBlock = bytes;
            break;
          }
        }
      }
      finally
      {
        sr.Close();
      }

      return keyBlock == null ? 2 : 0;
    }

    /// <summary>
    /// After aag the block holds a 2-byte little-endian length, a 4-byte value at offsets 2-5, and
    /// data from offset 6. That 4-byte value is subtracted from every later byte, and the result
    /// must start with the seed pattern.
    /// </summary>
    private bool IsValidKeyBlock(byte[] block)
    {
      int i;

      BlockCipher blockCipher = GetCipher();

      byte[] seed = GetVerificationSeed();

      if (block == null || block.Length <= seed.Length)
        return false;

      byte[] dataIn = new byte[seed.Length];
      byte[] dataOut = new byte[block.Length];

      // Each buffer gets its own zeroed 8-byte array, so the two runs do not share that state.
      blockCipher.aag(seed, 0, dataIn.Length, dataIn, 0, new byte[8]);
      blockCipher.aag(block, 0, dataOut.Length, dataOut, 0, new byte[8]);

      int seedLength = (dataIn[1] << 8) | dataIn[0];
      int blockLength = (dataOut[1] << 8) | dataOut[0];

      // Both declared lengths must fit inside their buffers after the 2 length bytes, and the
      // pattern may not be longer than the block's declared length.
      if (!(seedLength <= (dataIn.Length - 2) && blockLength <= (dataOut.Length - 2) && seedLength <= blockLength))
        return false;

      // Makes sure the 2 length bytes, the 4 key bytes and seedLength pattern bytes all fit.
      if (dataOut.Length < 6 + seedLength)
        return false;

      i = 2;

      int key = (dataOut[i + 3] << 24) | (dataOut[i + 2] << 16) | (dataOut[i + 1] << 8) | dataOut[i];
      i += 4;

      for (int j = i; j < dataOut.Length; j++)
      {
        // The subtraction is done on int and then cast to byte, so only the key's low byte
        // matters. For example, key 0x105 turns byte 0x0A into 0x05.
        byte t = (byte)(dataOut[j] - key);
        dataOut[j] = t;
      }

      for (int j = 0; j < seedLength; j++)
        if (dataIn[j + 2] != dataOut[i + j])
          return false;

      return true;
    }

    /// <summary>
    /// Layout before encryption: bytes 0-1 hold the total length, byte 2 a format value, bytes 3-4
    /// the license length, then the license, a 256-byte text field, a flags byte, and then either a
    /// key block or a file list, zero padding and a 2-byte trailer. Returns the registry result
    /// unless a later step replaces it.
    /// </summary>
    public int CreateLicenseKey(string email, string assemblyPath, out string licenseKey, out string errorText)
    {
      errorText = null;

      MemoryStream stream = new MemoryStream();

      licenseKey = null;
      byte[] licenseData = null;
      
      int result = ReadRegistryLicense(out licenseKey, out errorText);

      try
      {
        // A null or malformed licenseKey throws, and the exception is swallowed here, leaving
        // licenseData null.
        licenseData = Convert.FromBase64String(licenseKey);
      }
      catch
      {
      }

      if (licenseData == null && result == 0)
      {
        errorText = "10";
        result = 2;
      }

      int length;
      if (licenseData == null)
        length = 0;
      else
      {
        // Only a license that failed registry validation and has at least 28 bytes is rewritten.
        // It goes through aag, has bytes 19-26 set to the machine key and byte 27 to installFlags
        // (or byte 27 to 0xFF when there is no key), and then goes through b.
        if (result != 0 && licenseData.Length >= 28)
        {
          byte[] decrypted = new byte[licenseData.Length];

          GetCipher().aag(licenseData, 0, licenseData.Length, decrypted, 0, new byte[8]);

          byte[] key = GetMachineKey();

          if (key != null)
          {
            for (int k = 0; k < 8; k++)
              decrypted[19 + k] = key[k];

            decrypted[27] = installFlags;

          }
          else
            decrypted[27] = 0xFF;

          licenseData = new byte[decrypted.Length];
          GetCipher().b(decrypted, 0, decrypted.Length, licenseData, 0, new byte[8]);
        }

        length = licenseData.Length;
      }

      // These two bytes are overwritten with paddedLength once the total size is known.
      stream.WriteByte((byte)0); //length
      stream.WriteByte(0); //length
      // Format value. ValidateLicense rejects 0 and reads a file-list count only when this is 2 or
      // more.
      stream.WriteByte((byte)2);
      stream.WriteByte((byte)length);
      stream.WriteByte((byte)(length >> 8));

      if (licenseData != null)
        stream.Write(licenseData, 0, length);

      byte[] textBytes = Encoding.Default.GetBytes(email);

      int textLength = textBytes.Length;
      // Capping at 255 keeps at least one zero terminator. The loop then pads the field to exactly
      // 256 bytes; a 10-byte text gets 246 zeros.
      if (textLength > 255)
        textLength = 255;

      stream.Write(textBytes, 0, textLength);

      for (int l = 0; l < 256 - textLength; l++)
        stream.WriteByte(0); //email

      byte[] keyBlock = null;
      if (HasExternalKeyFile())
      {
        int keyResult = ReadValidKeyBlock(assemblyPath, out keyBlock);
        // Updates the instance field: it becomes false only when no key file exists, so later
        // calls on this instance skip the key file.
        hasExternalKeyFile = keyBlock != null || keyResult != 0;
        // A key-file failure is reported only if the registry step succeeded.
        if ((keyResult != 0) && (result == 0))
        {
          result = keyResult;
          errorText = "13";
        }
      }

      // Bit 4, set by the 5, lets ValidateLicense accept the alternate name. Bit 2 marks an
      // extended key, bit 8 makes ValidateLicense return 9, and bit 32 announces a key block.
      byte flags = 5;

      if (UsesExtendedFlags())
        flags |= 3;
        
      if (result != 0 && result != 3)
        flags |= 8;

      // Bit 16 makes ValidateLicense skip the entry-assembly and name checks.
      if (!UsesFileList() || HasExternalKeyFile())
        flags |= 16;

      if (HasExternalKeyFile())
        flags |= 32;

      stream.WriteByte(flags);

      if (HasExternalKeyFile() && keyBlock != null)
      {
        stream.WriteByte((byte)keyBlock.Length); //length
        stream.WriteByte((byte)(keyBlock.Length >> 8));
        stream.Write(keyBlock, 0, keyBlock.Length);
      }

      // Written only when no key block was, since both would start at the same offset right after
      // the flags byte.
      if (UsesFileList() && !HasExternalKeyFile())
      {
        string[] fileNames = ReadFileNameList(assemblyPath);

        int fileCount = fileNames == null ? 0 : fileNames.Length;
        // The count is stored in one byte, and each name follows as a zero-terminated string.
        stream.WriteByte((byte)fileCount);
        for (int n = 0; n < fileCount; n++)
        {
          textBytes = Encoding.Default.GetBytes(fileNames[n]);
          stream.Write(textBytes, 0, textBytes.Length);
          stream.WriteByte(0);
        }
      }

      // Rounds the length plus the 2 trailer bytes up to a multiple of 8. With 300 bytes so far:
      // ((301 / 8) + 1) * 8 = 304, so two zeros are added before the trailer.
      int paddedLength = ((((int)stream.Length + 2 - 1) / 8) + 1) * 8;

      while (stream.Length + 2 < paddedLength)
        stream.WriteByte(0);

      // Trailer bytes 83 and 169 read little-endian as 83 + 169 * 256 = 43347, the value
      // ValidateLicense checks for.
      stream.WriteByte(83);
      stream.WriteByte(169);

      byte[] plain = new byte[stream.Length];
      stream.Seek(0, SeekOrigin.Begin);
      stream.Read(plain, 0, plain.Length);

      // paddedLength equals the final array length. ValidateLicense uses it to find the trailer.
      plain[0] = (byte)paddedLength;
      plain[1] = (byte)(paddedLength >> 8);

      BlockCipher blockCipher = GetCipher();
      byte[] encrypted = new byte[plain.Length];
      blockCipher.b(plain, 0, plain.Length, encrypted, 0, new byte[8]);

      licenseKey = Convert.ToBase64String(encrypted, 0, encrypted.Length);

      return result;
    }

    protected virtual bool UsesFileList()
    {
      return true;
    }

    protected virtual bool UsesExtendedFlags()
    {
      return false;
    }

    protected virtual bool HasExternalKeyFile()
    {
      return hasExternalKeyFile;
    }

    /// <summary>
    /// Returns 11 with the exception message when the key cannot be opened, and 1 when it is
    /// missing or has no binary default value. Otherwise it validates the bytes as a non-runtime
    /// key; licenseKey is set even when that validation fails, which CreateLicenseKey relies on.
    /// </summary>
    public int ReadRegistryLicense(out string licenseKey, out string errorText)
    {
      errorText = null;
      licenseKey = null;
      byte[] value = null;
      byte[] path = GetClassesRootPath();
      RegistryKey regKey = null;
      try
      {
        regKey = Registry.ClassesRoot.OpenSubKey(PayloadCodec.DecodeString(path));
      }
      catch (System.Security.SecurityException e)
      {
        errorText = e.Message;
        return 11;
      }

      if (regKey == null)
        return 1;

      try
      {
        value = regKey.GetValue(null) as byte[];
      }
      finally
      {
        regKey.Close();
      }

      if (value == null)
        return 1;

      licenseKey = Convert.ToBase64String(value, 0, value.Length);

      int result = ValidateLicense(licenseKey, null, false, out errorText);

      return result;
    }

    /// <summary>
    /// Scans up to maxLength bytes for a zero. If none is found, length stays 0 and an empty string
    /// is returned rather than the unterminated bytes.
    /// </summary>
    private string ReadZeroTerminatedString(byte[] data, int offset, int maxLength)
    {
      int length = 0;

      for (int j = 0; j < maxLength; j++)
      {
        if (data[offset + j] == 0)
        {
          length = j;
          break;
        }
      }

      return GetDefaultEncoding().GetString(data, offset, length);
    }

    /// <summary>
    /// Joins the simple name, the text of FullName before its first comma, with the extension of
    /// Location. If Location throws or is empty, the extension comes from ManifestModule.ScopeName.
    /// "MyApp, ..." located at "C:\x\MyApp.exe" gives "MyApp.exe".
    /// </summary>
    internal static string GetAssemblyFileName(System.Reflection.Assembly assembly)
    {
      string fullName = assembly.FullName;
      string location = null;

      try
      {
        location = assembly.Location;
      }
      catch
      {
      }

      if (location == null || location == "")
        location = assembly.ManifestModule.ScopeName;

      return fullName.Substring(0, fullName.IndexOf(',')) + Path.GetExtension(location);
    }

    public int ValidateForAssembly(string licenseKey, System.Reflection.Assembly assembly, bool isRuntimeKey, out string assemblyName, out string errorText)
    {
      // A null assembly gives a null name, which then fails any name comparison in
      // ValidateLicense.
      if (assembly != null)
        assemblyName = assembly.FullName.Substring(0, assembly.FullName.IndexOf(','));
      else
        assemblyName = null;

      return ValidateLicense(licenseKey, assemblyName, isRuntimeKey, out errorText);
    }

    /// <summary>
    /// Design-time keys run through aag as a whole to form the header. Runtime keys run through
    /// aag, and then the header sub-block at offset 5 runs through aag again. Both paths share the
    /// signature and expiry checks.
    /// </summary>
    public int ValidateLicense(string licenseKey, string assemblyName, bool isRuntimeKey, out string errorText)
    {
      errorText = null;

      if (licenseKey == null || licenseKey == "")
        return 1;

      byte[] keyBytes = null;

      try
      {
        keyBytes = Convert.FromBase64String(licenseKey);
      }
      catch
      {
      }

      if (keyBytes == null)
      {
        errorText = "1";
        return 2;
      }

      BlockCipher blockCipher = GetCipher();

      byte[] header;

      byte[] dataOut = null;

      if (!isRuntimeKey)
      {
        header = new byte[keyBytes.Length];

        // The expiry double is read from header bytes 40-47, so 48 bytes is the minimum size.
        if (keyBytes.Length < 48)
        {
          errorText = "2";
          return 2;
        }

        blockCipher.aag(keyBytes, 0, keyBytes.Length, header, 0, new byte[8]);
      }
      else
      {
        dataOut = new byte[keyBytes.Length];

        if (dataOut.Length < 5)
        {
          errorText = "3";
          return 2;
        }

        blockCipher.aag(keyBytes, 0, keyBytes.Length, dataOut, 0, new byte[8]);

        int totalLength = (dataOut[1] << 8) | dataOut[0];

        // bytes 0-1 give the padded total that CreateLicenseKey wrote; the last two bytes inside
        // it must be the trailer.
        if (totalLength < 2 || totalLength > dataOut.Length)
        {
          errorText = "3";
          return 2;
        }

        int trailer = (dataOut[totalLength - 1] << 8) | dataOut[totalLength - 2];

        if (trailer != 43347)
        {
          errorText = "4";
          return 2;
        }

        int headerSize = (dataOut[4] << 8) | dataOut[3];

        // A header length that is too small returns 9, not 2.
        if (headerSize < 48)
        {
          errorText = "4";
          return 9;
        }

        // Leaves room for the 256-byte name field and the flags byte that follows it.
        if (5 + headerSize + 256 >= dataOut.Length)
        {
          errorText = "3";
          return 2;
        }

        header = new byte[headerSize];

        blockCipher.aag(dataOut, 5, header.Length, header, 0, new byte[8]);
      }

      byte[] signature = GetHeaderSignature();

      for (int j = 0; j < signature.Length; j++) if (signature[j] != header[j])
      {
        errorText = "5";
        return 2;
      }

      bool isExtended = false;

      if (!isRuntimeKey)
      {
        // Byte 8 must be 1 and byte 9 must be 8.
        if (header[8] != 1 || header[9] != 8)
        {
          errorText = "6";
          return 2;
        }

        // A null key, for example when the fallback registry key is missing, returns 1 rather than
        // 2.
        byte[] key = GetMachineKey();

        if (key == null || key.Length != 8)
          return 1;

        // On the first mismatch against header bytes 10-17, the key is accepted if header[18]
        // differs from installFlags or installFlags is 3; otherwise it returns 2 with "7".
        for (int k = 0; k < 8; k++)
        {
          if (header[k + 10] != key[k])
          {
            if (header[18] != installFlags || installFlags == 3)
              break;
            errorText = "7";
            return 2;
          }
        }

        isExtended = false;
      }
      else
      {
        // The name field follows the header, and the flags byte follows the name field. With a
        // 48-byte header the name starts at 53 and the flags sit at 309.
        int nameOffset = 5 + header.Length;
        int flagsOffset = nameOffset + 256;
        isExtended = (dataOut[flagsOffset] & 2) != 0;
        if (dataOut[2] == 0)
          return 2;

        if ((dataOut[flagsOffset] & 16) == 0)
        {
          int fileCount = 0;

          System.Reflection.Assembly entryAssembly = System.Reflection.Assembly.GetEntryAssembly();

          // Format values of 2 or more carry a count byte right after the flags, followed by
          // zero-terminated file names.
          if (dataOut[2] >= 2)
          {
            int position = flagsOffset + 1;

            if (position >= dataOut.Length)
            {
              errorText = "3";
              return 2;
            }

            fileCount = dataOut[position++];

            bool found = false;

            // The list is skipped when the count is 0 or GetEntryAssembly returns null.
            if ((fileCount > 0) && (entryAssembly != null))
            {
              for (int j = 0; j < fileCount; j++)
              {
                if (position >= dataOut.Length)
                  break;

                string fileName = ReadZeroTerminatedString(dataOut, position, dataOut.Length - position);
                // Moves past the terminator and then by the name's char count, which equals its
                // byte count only for single-byte encodings. An empty name advances by one byte.
                position++; //skip terminating zero

                if (fileName == null || fileName == "")
                  continue;

                position += fileName.Length;

                // Compared with the entry assembly's file name, ignoring case under the invariant
                // culture.
                if (string.Compare(fileName, GetAssemblyFileName(entryAssembly), true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                  found = true;
                  break;
                }
              }

              if (!found)
              {
                errorText = GetAssemblyFileName(entryAssembly);
                return 6;
              }
            }
          }

          byte[] alternateName = new byte[] { 0x4F, 0x89, 0x24, 0x59, 0x55, 0x3B, 0x2A, 0x0D, 0x2A, 0x5F, 0x08, 0xCA, 0x06, 0xB6, 0x2B, 0x80 };
          // Flag 4 allows the alternate name, and CreateLicenseKey always sets it.
          bool allowsAlternateName = (dataOut[flagsOffset] & 4) != 0;

          // Without a file list, the entry assembly's simple name must equal assemblyName, or the
          // method returns 6.
          if (entryAssembly != null && fileCount == 0 && string.Compare(entryAssembly.GetName().Name, assemblyName, true, System.Globalization.CultureInfo.InvariantCulture) != 0)
          {
            errorText = entryAssembly.GetName().Name;
            return 6;
          }

          // The name field must equal assemblyName, ignoring case in the current culture.
          // Otherwise it returns 7, unless flag 4 is set and assemblyName equals the decoded
          // alternate name.
          if (string.Compare(ReadZeroTerminatedString(dataOut, nameOffset, 255), assemblyName, StringComparison.CurrentCultureIgnoreCase) != 0 && (!allowsAlternateName || (string.Compare(assemblyName, PayloadCodec.DecodeString(alternateName), StringComparison.CurrentCultureIgnoreCase) != 0)))
          {
            errorText = assemblyName;
            return 7;
          }
        }

        // A 2-byte little-endian length after the flags byte gives the size of the key block. The
        // block must fit in the buffer and pass IsValidKeyBlock.
        if ((dataOut[flagsOffset] & 32) != 0)
        {
          int blockOffset = flagsOffset + 1;

          if (blockOffset + 2 > dataOut.Length)
          {
            errorText = "11";
            return 2;
          }

          int blockLength = ((dataOut[blockOffset + 1] << 8) | dataOut[blockOffset]);

          if (blockLength > (dataOut.Length - blockOffset - 2))
          {
            errorText = "11";
            return 2;
          }

          byte[] keyBlock = new byte[blockLength];
          Buffer.BlockCopy(dataOut, blockOffset + 2, keyBlock, 0, keyBlock.Length);

          if (!IsValidKeyBlock(keyBlock))
          {
            errorText = "12";
            return 2;
          }
        }

        // Flag 8 returns 9 after all other runtime checks, so the expiry is not examined.
        if ((dataOut[flagsOffset] & 8) != 0)
          return 9;
      }

      double expiry = ReadDouble(header, 40);

      DateTime date = DateTime.Today;

      // A value near 365000 is treated as no expiry date: 0 for extended keys and 4 otherwise.
      if (expiry > 364999 && expiry < 365001)
      {
        if (isExtended)
          return 0;

        return 4;
      }

      bool isValid = true;

      // These bounds match the range DateTime.FromOADate accepts.
      if (expiry < -657435 || expiry > 2958466)
        isValid = false;
      else
      {
        // This shifts today by 2 - (int)expiry days. Given the OLE Automation epoch, the check
        // passes only when (int)expiry lies between today's day number minus 29 and today's day
        // number. If today is day 45000, that range is 44971 to 45000.
        date = date.AddDays(-(int)expiry + 2);

        if (date.Year != 1900 || date.Month > 1 || date.Day > 30)
          isValid = false;
      }

      if (!isValid)
        return 3;

      return 0;
    }

    /// <summary>
    /// Reads 8 bytes as a little-endian double. On big-endian hosts the bytes are first reversed
    /// into a temporary array.
    /// </summary>
    private static double ReadDouble(byte[] data, int offset)
    {
      if (!BitConverter.IsLittleEndian)
      {
        byte[] b = new byte[8];

        int i = offset + 7;
        for (int j = 0; j < 8; j++)
        {
          b[j] = data[i--];
        }

        data = b;
        offset = 0;
      }

      return BitConverter.ToDouble(data, offset);
    }

    /// <summary>
    /// Tries two HKEY_LOCAL_MACHINE paths for the current bitness and reads one string value. If
    /// neither has it, values from a fallback key are concatenated. The id, cut to 30 characters,
    /// keys a fresh BlockCipher, and a fixed 8-byte input run through b becomes the key.
    /// </summary>
    private byte[] GetMachineKey()
    {
      lock (this)
      {
        if (machineKey != null)
        {
          return machineKey;
        }

        byte[] idBytes = null;

        ArrayList keyPaths = new ArrayList();

        if (IntPtr.Size == 8)
        {
          keyPaths.Add(new byte[] { 0x89, 0x94, 0x8B, 0xB4, 0x8E, 0xCE, 0x3C, 0x10, 0x46, 0xD2, 0xA3, 0xF7, 0x9E, 0x76, 0xA3, 
            0xAC, 0x47, 0xB6, 0xAE, 0xEE, 0x67, 0xF4, 0xAD, 0x8C, 0xC6, 0x06, 0x2E, 0x87, 0xF0, 0x98, 0x5E, 0x01, 0xC1, 
            0x93, 0x66, 0x27, 0x19, 0xBD, 0x1E, 0x48, 0xA4, 0x5B, 0xF9, 0x76, 0x4B, 0x4E, 0x91, 0x9A, 0xA5, 0x95, 0x7C, 
            0x7A, 0x16, 0x64, 0x49, 0x1D});

          keyPaths.Add(new byte[] { 0x3A, 0xA7, 0x89, 0x7F, 0xBD, 0x14, 0x3C, 0xF0, 0x9A, 0x7C, 0x32, 0xBD, 0x8B, 0x80, 0xA8, 
            0x7D, 0x19, 0xF7, 0x07, 0x6E, 0x8A, 0x79, 0xA1, 0xD5, 0xB8, 0xF4, 0x26, 0xB0, 0x63, 0xF2, 0x95, 0x9C, 0x64, 
            0x51, 0xA4, 0x90, 0xF4, 0xB4, 0x43, 0xEB, 0xFC, 0x05, 0xDB, 0xB1, 0x24, 0xC5, 0x4E, 0xA5, 0x05, 0x08, 0x17, 
            0x1E, 0xE1, 0x05, 0xBD, 0x95, 0xBB, 0xCE, 0x31, 0xE2, 0x20, 0x74, 0x38, 0xBF});
        }
        else
        {
          keyPaths.Add(new byte[] { 0x67, 0x1A, 0xD1, 0x07, 0xAA, 0xD3, 0x32, 0x19, 0xC0, 0x0B, 0x50, 0x16, 0x21, 0x62, 0x06, 0xF1, 
            0x5F, 0xBC, 0x34, 0xBA, 0x20, 0xA7, 0x4E, 0xF6, 0x47, 0x51, 0x1F, 0x89, 0xC3, 0xA3, 0xF0, 0xCA, 0x85, 0x42, 0x39, 
            0x6D, 0x6E, 0xE0, 0x03, 0x5A, 0x7F, 0x34, 0x3E, 0xFD, 0xC1, 0xC0, 0x25, 0xAC});
          keyPaths.Add(new byte[] { 0x30, 0x24, 0x4F, 0x2F, 0x43, 0xA2, 0x87, 0x64, 0x87, 0xAF, 0x42, 0xAB, 0x94, 0x13, 0xE2, 0xE4, 
            0xA8, 0x68, 0x63, 0x7E, 0xA7, 0xCA, 0xDD, 0x29, 0xAA, 0x2B, 0xF5, 0x77, 0xE3, 0xF5, 0x05, 0xDE, 0x06, 0xF9, 0xD1, 
            0x1C, 0x19, 0x2A, 0xAF, 0xC6, 0xA5, 0xEF, 0x59, 0xE1, 0x17, 0xE5, 0xA8, 0xB8});
        }

        RegistryKey lmKey;
        string productId = null;
        
        // Reset on every uncached run, before the path index or fallback bits are added.
        installFlags = (byte)(IntPtr.Size == 8 ? 4 : 0);

        for (int i = 0; i < keyPaths.Count; i++)
        {
          lmKey = Registry.LocalMachine.OpenSubKey(PayloadCodec.DecodeString((byte[])keyPaths[i]));

          if (lmKey == null)
            continue;

          try
          {
            byte[] da = new byte[] { 0x92, 0xD9, 0x21, 0x93, 0x3F, 0x31, 0x56, 0xA5, 0x89, 0xF4, 0x1D, 0x9E, 0xFE, 0x92, 0xA0, 0x68 };
            productId = lmKey.GetValue(PayloadCodec.DecodeString(da)) as string;
          }
          finally
          {
            lmKey.Close();
          }

          if (productId != null)
          {
            installFlags |= (byte)(i + 1);
            break;
          }
        }

        if (productId == null)
        {
          installFlags |= 3;

          byte[] sas;

          if (IntPtr.Size == 8)
            sas = new byte[]{0x3A, 0xA7, 0x89, 0x7F, 0xBD, 0x14, 0x3C, 0xF0, 0x9A, 0x7C, 0x32, 0xBD, 0x8B, 0x80, 0xA8, 0x7D, 
            0x19, 0xF7, 0x07, 0x6E, 0x8A, 0x79, 0xA1, 0xD5, 0xB8, 0xF4, 0x26, 0xB0, 0x63, 0xF2, 0x95, 0x9C, 0x64, 0x51, 0xA4, 
            0x90, 0xF4, 0xB4, 0x43, 0xEB, 0xFC, 0x05, 0xDB, 0xB1, 0x24, 0xC5, 0x4E, 0xA5, 0x05, 0x08, 0x17, 0x1E, 0xE1, 0x05, 
            0xBD, 0x95, 0xBB, 0xCE, 0x31, 0xE2, 0x20, 0x74, 0x38, 0xbf};
          else
            sas = new byte[]{0x30, 0x24, 0x4F, 0x2F, 0x43, 0xA2, 0x87, 0x64, 0x87, 0xAF, 0x42, 0xAB, 0x94, 0x13, 0xE2, 0xE4, 
            0xA8, 0x68, 0x63, 0x7E, 0xA7, 0xCA, 0xDD, 0x29, 0xAA, 0x2B, 0xF5, 0x77, 0xE3, 0xF5, 0x05, 0xDE, 0x06, 0xF9, 0xD1, 
            0x1C, 0x19, 0x2A, 0xAF, 0xC6, 0xA5, 0xEF, 0x59, 0xE1, 0x17, 0xE5, 0xA8, 0xB8};

          lmKey = Registry.LocalMachine.OpenSubKey(PayloadCodec.DecodeString(sas));

          // Returning here leaves machineKey null, so the next call tries the registry again.
          if (lmKey == null)
            return null;

          try
          {
            byte[][] bts = new byte[][]{new byte[]{ 0x82, 0x54, 0xA0, 0xA7, 0x30, 0x19, 0xDF, 0xDB, 0xE5, 0xB3, 0x58, 0x49, 
            0xE8, 0x26, 0xF8, 0x25, 0x44, 0x4A, 0xD9, 0x39, 0xDA, 0x8C, 0x39, 0x45}, new byte[]{ 0x2F, 0xC1, 0x0D, 0x09, 
            0x62, 0x8B, 0x1E, 0x31, 0x6E, 0x51, 0x34, 0x51, 0x22, 0xE0, 0xDE, 0xA5}, new byte[]{0xC5, 0xCE, 0x1D, 0xAB, 0x16, 
            0xAF, 0x65, 0x9D, 0xD9, 0x16, 0x1C, 0x6C, 0x37, 0x29, 0xF2, 0x9B, 0x18, 0x2C, 0x34, 0x4E, 0xC9, 0x3E, 0x19, 0x02}};

            // Starts empty so missing values are skipped; the result can be an empty string.
            productId = "";

            for (int i = 0; i < bts.Length; i++)
            {
              object v = lmKey.GetValue(PayloadCodec.DecodeString(bts[i]));
              if (v != null)
                productId += v.ToString();
            }
          }
          finally
          {
            lmKey.Close();
          }
        }

        if (productId.Length > 30)
          productId = productId.Substring(0, 30);

        idBytes = Encoding.Default.GetBytes(productId);

        if (idBytes == null)
          return null;

        // A separate cipher, so the shared one from GetCipher keeps its own key.
        BlockCipher idCipher = new BlockCipher();
        idCipher.aag(idBytes);

        machineKey = new byte[8];

        // Exactly 8 ASCII bytes, matching the 8-byte machineKey it fills.
        byte[] dataIn = Encoding.ASCII.GetBytes("SALT-PH!");

        idCipher.b(dataIn, 0, dataIn.Length, machineKey, 0, new byte[8]);

        return machineKey;
      }
    }

    /// <summary>
    /// Creates a plain LicenseChecker on first call under a lock on the type, then returns the same
    /// instance on every later call.
    /// </summary>
    public static LicenseChecker GetInstance()
    {
      lock (typeof(LicenseChecker))
      {
        if (sharedInstance == null)
          sharedInstance = new LicenseChecker();
        return sharedInstance;
      }
    }

    /// <summary>
    /// Creates and keys the static cipher on first call. Later calls return it unchanged.
    /// </summary>
    private BlockCipher GetCipher()
    {
      lock (this)
      {
        if (cipher != null)
          return cipher;

        cipher = new BlockCipher();
        cipher.aag(GetCipherKey());

        return cipher;
      }
    }

    /// <summary>
    /// ReadFileNameList looks for this file name in the assembly's directory.
    /// </summary>
    protected virtual string GetLicenseFileName()
    {
      byte[] bytes = new byte[] {0x17, 0x5C, 0xEF, 0x95, 0xEB, 0x42, 0xBB, 0x41, 0x6C, 0xE2, 0x54, 0xCD, 0xBE, 0x8A, 0x44, 0x8B, 
        0x00, 0x0B, 0xE7, 0x74, 0xED, 0xCF, 0xC5, 0xE6};

      return PayloadCodec.DecodeString(bytes);
    }

    /// <summary>
    /// ReadValidKeyBlock looks for this file name in the assembly's directory.
    /// </summary>
    protected virtual string GetKeyFileName()
    {
      byte[] bytes = new byte[] {0xFE, 0xE6, 0xB1, 0xCE, 0xBB, 0x21, 0xB4, 0x85, 0x0B, 0x85, 0x60, 0x73, 0x21, 0xA5, 0x0D, 0x94};
      return PayloadCodec.DecodeString(bytes);
    }

    /// <summary>
    /// Starts true, so CreateLicenseKey tries the key file once, then stores whether one was found.
    /// </summary>
    private bool hasExternalKeyFile = true;

  }
}
