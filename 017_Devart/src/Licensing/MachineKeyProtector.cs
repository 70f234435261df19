/*
 * Wraps a byte payload in an envelope tied to a key. By default the key is a hash of a machine
 * identifier read from the Windows registry. The payload is encrypted in 16-byte blocks behind an
 * 8-byte header holding its plain length and padded length, each XORed with a checksum of the key.
 * Protect puts a one-byte flag in front of the payload before wrapping, and Unprotect checks the
 * header, decrypts and splits the flag back off. The Raw pair does the same without the flag, and
 * a blob only unwraps under the key it was made with.
 */
namespace Devart.Licensing
{
  using System;
  using System.IO;
  using System.Runtime.InteropServices;
  using System.Text;
  using Devart.Cryptography;

  internal static class MachineKeyProtector
  {
    [DllImport("Advapi32.dll", EntryPoint = "RegOpenKeyEx")]
    private static extern uint RegOpenKeyEx(UIntPtr A_0, string A_1, uint A_2, int A_3, out int A_4);

    [DllImport("Advapi32.dll", EntryPoint = "RegCloseKey")]
    private static extern uint RegCloseKey(int A_0);

    [DllImport("Advapi32.dll", EntryPoint = "RegQueryValueEx")]
    private static extern int RegQueryValueEx(int A_0, string A_1, int A_2, ref uint A_3, StringBuilder A_4, ref uint A_5);

    /// <summary>
    /// A_2 overrides the key and A_1 receives the stored flag; when A_2 is null the machine key is
    /// derived, so a blob from another machine gives header values that do not match its contents.
    /// </summary>
    internal static byte[] Unprotect(byte[] A_0, out bool A_1, byte[] A_2)
    {
      byte[] array = A_2;
      if (array == null)
      {
        array = GetMachineKey();
      }
      int num = Checksum.Compute(array);
      // Each header field is a little-endian int XORed with the key checksum, so XORing again
      // recovers the plain length (num2) and padded length (num3).
      int num2 = ReadInt32(A_0, 0) ^ num;
      int num3 = ReadInt32(A_0, 4) ^ num;
      // Accepts the header only if the length is positive, the padded length is at least the
      // length and at least 16, and it is a multiple of 16; otherwise InvalidDataException is
      // thrown before decrypting.
      if (num2 <= 0 || num3 < num2 || num3 < 16 || (num3 & 0xF) != 0)
      {
        throw new InvalidDataException();
      }
      // Ciphertext starts at offset 8, after the header, and the unpadded length num2 is passed
      // along with it.
      var byteArray = LicenseCrypto.DecryptBlocks(array, A_0, 8, num2);
      // The first decrypted byte is the flag that Protect wrote, and the rest is copied out as the
      // payload.
      A_1 = byteArray[0] != 0;
      byte[] array3 = new byte[byteArray.Length - 1];
      Buffer.BlockCopy(byteArray, 1, array3, 0, array3.Length);
      return array3;
    }

    internal static byte[] Protect(byte[] A_0, bool A_1)
    {
      byte[] array = new byte[A_0.Length + 1];
      array[0] = (byte)(A_1 ? 1 : 0);
      Buffer.BlockCopy(A_0, 0, array, 1, A_0.Length);
      int num = array.Length;
      // Rounds up to the next multiple of 16, e.g. a 20-byte payload plus flag is 21 bytes, and
      // (21 + 15) >> 4 << 4 = 32.
      int num2 = (num + 15) >> 4 << 4;
      byte[] array2 = GetMachineKey();
      int num3 = Checksum.Compute(array2);
      // The layout is the 8-byte header followed by num2 bytes reserved for the ciphertext.
      byte[] array3 = new byte[8 + num2];
      WriteInt32(array3, 0, num ^ num3);
      WriteInt32(array3, 4, num2 ^ num3);
      byte[] array4 = LicenseCrypto.EncryptBlocks(array2, array, 0);
      Buffer.BlockCopy(array4, 0, array3, 8, array4.Length);
      return array3;
    }

    /// <summary>
    /// Same envelope as Protect but with no flag byte, and it is read back by UnprotectRaw.
    /// </summary>
    private static byte[] ProtectRaw(byte[] A_0)
    {
      int num = A_0.Length;
      int num2 = (num + 15) >> 4 << 4;
      byte[] array = GetMachineKey();
      int num3 = Checksum.Compute(array);
      byte[] array2 = new byte[8 + num2];
      WriteInt32(array2, 0, num ^ num3);
      WriteInt32(array2, 4, num2 ^ num3);
      byte[] array3 = LicenseCrypto.EncryptBlocks(array, A_0, 0);
      Buffer.BlockCopy(array3, 0, array2, 8, array3.Length);
      return array2;
    }

    private static byte[] UnprotectRaw(byte[] A_0)
    {
      byte[] array = GetMachineKey();
      int num = Checksum.Compute(array);
      int num2 = ReadInt32(A_0, 0) ^ num;
      int num3 = ReadInt32(A_0, 4) ^ num;
      if (num2 <= 0 || num3 < num2 || num3 < 16 || (num3 & 0xF) != 0)
      {
        throw new InvalidDataException();
      }
      return LicenseCrypto.DecryptBlocks(array, A_0, 8, num2);
    }

    /// <summary>
    /// The key is recomputed on every call from the current machine identifier.
    /// </summary>
    private static byte[] GetMachineKey()
    {
      return ComputeHash(GetMachineId());
    }

    private static byte[] ComputeHash(string A_0)
    {
      IncrementalHasher hasher = new IncrementalHasher();
      byte[] array = new byte[hasher.GetHashSize()];
      // Encoding.Unicode is UTF-16 little-endian, and changing the encoding would change every
      // derived key.
      byte[] bytes = Encoding.Unicode.GetBytes(A_0);
      hasher.Update(bytes, 0, bytes.Length);
      hasher.Final(array, 0);
      return array;
    }

    private static string GetMachineId()
    {
      // Registry errors are swallowed, then ProductId is tried and finally a fixed constant, so
      // the result is never empty.
      string text = string.Empty;
      try
      {
        text = ReadRegistryValue(@"SOFTWARE\Microsoft\Cryptography", "MachineGuid");

        if (string.IsNullOrEmpty(text))
        {
          text = ReadRegistryValue(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductId");
        }
      }
      catch (Exception)
      {
      }
      if (string.IsNullOrEmpty(text))
      {
        // Every machine that reaches this fallback gets the same identifier and therefore the same
        // key.
        text = "{ADB0FE93-556D-4CA2-946D-3E10DE9031A6}";
      }
      return text;
    }

    /// <summary>
    /// Stores A_2 little-endian at A_1..A_1+3, and ReadInt32 reverses it.
    /// </summary>
    private static void WriteInt32(byte[] A_0, int A_1, int A_2)
    {
      A_0[A_1] = (byte)A_2;
      A_0[A_1 + 1] = (byte)(A_2 >> 8);
      A_0[A_1 + 2] = (byte)(A_2 >> 16);
      A_0[A_1 + 3] = (byte)(A_2 >> 24);
    }

    private static int ReadInt32(byte[] A_0, int A_1)
    {
      return (int)A_0[A_1++] | (int)A_0[A_1++] << 8 | (int)A_0[A_1++] << 16 | (int)A_0[A_1++] << 24;
    }

    private static string ReadRegistryValue(string A_0, string A_1)
    {
      UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(2147483650u);
      // Passed as samDesired; the value includes the 64-bit registry view flag, so 32-bit and
      // 64-bit processes read the same key.
      uint KEY_WOW64_64KEY = 257u;
      var regKey = 0;
      string result;
      try
      {
        if (RegOpenKeyEx(HKEY_LOCAL_MACHINE, A_0, 0u, (int)KEY_WOW64_64KEY, out regKey) != 0)
        {
          result = null;
        }
        else
        {
          var nullVal = new uint();
          // The return code of RegQueryValueEx is not checked, so a failed query yields an empty
          // string, which GetMachineId treats as missing.
          uint dataLen = 1024;

          var builder = new StringBuilder(1024);
          RegQueryValueEx(regKey, A_1, 0, ref nullVal, builder, ref dataLen);

          result = builder.ToString();
        }
      }
      finally
      {
        // regKey stays 0 unless RegOpenKeyEx opened it, so only an opened handle is closed.
        if (regKey != 0)
        {
          RegCloseKey(regKey);
        }
      }
      return result;
    }
  }
}
