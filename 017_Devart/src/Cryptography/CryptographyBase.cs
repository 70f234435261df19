/*
 * The pieces the digest, the licence checker and the machine key protector build on.
 * HashAlgorithmBase feeds input a 32-bit word at a time to the derived digest and pads the message
 * (a 0x80 byte, zeros, the bit length) before the final block. BlockCipher is a 64-bit block
 * cipher (XTEA, 32 cycles) keyed from any byte array and run in CBC mode; aag with one argument
 * sets the key, aag with six decrypts and b encrypts. Checksum folds a key into one int, and
 * LicenseCrypto seals 16-byte blocks with AES keyed by a 16-byte machine key.
 */
using System;
using System.Security.Cryptography;

namespace Devart.Cryptography
{
  internal abstract class HashAlgorithmBase
  {
    private readonly byte[] wordBuffer;
    private int wordBufferOffset;
    private long byteCount;

    protected HashAlgorithmBase()
    {
      wordBuffer = new byte[4];
    }

    protected HashAlgorithmBase(HashAlgorithmBase other)
    {
      wordBuffer = new byte[4];
      Array.Copy(other.wordBuffer, 0, wordBuffer, 0, wordBuffer.Length);
      wordBufferOffset = other.wordBufferOffset;
      byteCount = other.byteCount;
    }

    internal abstract string HashName { get; }

    internal abstract int HashSize();

    internal abstract void ProcessBlock(byte[] input, int offset);

    internal abstract void SetBitCount(long bitCount);

    internal abstract int FinalizeHash(byte[] output, int offset);

    internal abstract void Reset();

    internal abstract void Transform();

    internal int GetHashSize()
    {
      return HashSize();
    }

    internal void Update(byte input)
    {
      wordBuffer[wordBufferOffset++] = input;
      if (wordBufferOffset == wordBuffer.Length)
      {
        ProcessBlock(wordBuffer, 0);
        wordBufferOffset = 0;
      }
      byteCount++;
    }

    internal void Update(byte[] input, int offset, int length)
    {
      for (int i = 0; i < length; i++)
        Update(input[offset + i]);
    }

    internal int Final(byte[] output, int offset)
    {
      return FinalizeHash(output, offset);
    }

    /// <summary>
    /// Runs the digest over the block collected so far.
    /// </summary>
    protected void FlushBlock()
    {
      Transform();
    }

    /// <summary>
    /// Pads the message and flushes the last block: 0x80, zeros to a word boundary, and the bit
    /// length in the last two words.
    /// </summary>
    protected void Finish()
    {
      long bitCount = byteCount << 3;
      Update((byte)0x80);
      while (wordBufferOffset != 0)
        Update((byte)0);
      SetBitCount(bitCount);
      FlushBlock();
    }

    /// <summary>
    /// Clears the partial word and the byte count.
    /// </summary>
    protected void ResetBuffer()
    {
      byteCount = 0;
      wordBufferOffset = 0;
      for (int i = 0; i < wordBuffer.Length; i++)
        wordBuffer[i] = 0;
    }
  }

  internal class BlockCipher
  {
    private const int BlockSize = 8;
    private const uint Delta = 0x9E3779B9;
    private readonly uint[] key = new uint[4];

    /// <summary>
    /// Sets the 128-bit key from the bytes given, repeating them when there are fewer than 16.
    /// </summary>
    internal void aag(byte[] keyBytes)
    {
      byte[] material = new byte[16];
      if (keyBytes != null && keyBytes.Length > 0)
      {
        for (int i = 0; i < material.Length; i++)
          material[i] = keyBytes[i % keyBytes.Length];
        for (int i = material.Length; i < keyBytes.Length; i++)
          material[i % material.Length] ^= keyBytes[i];
      }
      for (int i = 0; i < 4; i++)
        key[i] = BitConverter.ToUInt32(material, i * 4);
    }

    /// <summary>
    /// Decrypts length bytes in CBC mode with the given IV; a trailing partial block is XORed
    /// with the encrypted chaining value.
    /// </summary>
    internal void aag(byte[] input, int inputOffset, int length, byte[] output, int outputOffset, byte[] iv)
    {
      byte[] chain = (byte[])iv.Clone();
      byte[] block = new byte[BlockSize];
      int full = length / BlockSize * BlockSize;
      for (int i = 0; i < full; i += BlockSize)
      {
        Array.Copy(input, inputOffset + i, block, 0, BlockSize);
        byte[] cipherText = (byte[])block.Clone();
        DecryptBlock(block);
        for (int j = 0; j < BlockSize; j++)
          output[outputOffset + i + j] = (byte)(block[j] ^ chain[j]);
        chain = cipherText;
      }
      Tail(input, inputOffset + full, length - full, output, outputOffset + full, chain);
    }

    /// <summary>
    /// Encrypts length bytes in CBC mode with the given IV.
    /// </summary>
    internal void b(byte[] input, int inputOffset, int length, byte[] output, int outputOffset, byte[] iv)
    {
      byte[] chain = (byte[])iv.Clone();
      byte[] block = new byte[BlockSize];
      int full = length / BlockSize * BlockSize;
      for (int i = 0; i < full; i += BlockSize)
      {
        for (int j = 0; j < BlockSize; j++)
          block[j] = (byte)(input[inputOffset + i + j] ^ chain[j]);
        EncryptBlock(block);
        Array.Copy(block, 0, output, outputOffset + i, BlockSize);
        chain = (byte[])block.Clone();
      }
      Tail(input, inputOffset + full, length - full, output, outputOffset + full, chain);
    }

    private void Tail(byte[] input, int inputOffset, int count, byte[] output, int outputOffset, byte[] chain)
    {
      if (count <= 0)
        return;
      byte[] pad = (byte[])chain.Clone();
      EncryptBlock(pad);
      for (int j = 0; j < count; j++)
        output[outputOffset + j] = (byte)(input[inputOffset + j] ^ pad[j]);
    }

    private void EncryptBlock(byte[] block)
    {
      uint v0 = BitConverter.ToUInt32(block, 0);
      uint v1 = BitConverter.ToUInt32(block, 4);
      uint sum = 0;
      for (int i = 0; i < 32; i++)
      {
        v0 += (((v1 << 4) ^ (v1 >> 5)) + v1) ^ (sum + key[sum & 3]);
        sum += Delta;
        v1 += (((v0 << 4) ^ (v0 >> 5)) + v0) ^ (sum + key[(sum >> 11) & 3]);
      }
      Array.Copy(BitConverter.GetBytes(v0), 0, block, 0, 4);
      Array.Copy(BitConverter.GetBytes(v1), 0, block, 4, 4);
    }

    private void DecryptBlock(byte[] block)
    {
      uint v0 = BitConverter.ToUInt32(block, 0);
      uint v1 = BitConverter.ToUInt32(block, 4);
      uint sum = unchecked(Delta * 32);
      for (int i = 0; i < 32; i++)
      {
        v1 -= (((v0 << 4) ^ (v0 >> 5)) + v0) ^ (sum + key[(sum >> 11) & 3]);
        sum -= Delta;
        v0 -= (((v1 << 4) ^ (v1 >> 5)) + v1) ^ (sum + key[sum & 3]);
      }
      Array.Copy(BitConverter.GetBytes(v0), 0, block, 0, 4);
      Array.Copy(BitConverter.GetBytes(v1), 0, block, 4, 4);
    }
  }

  internal static class Checksum
  {
    /// <summary>
    /// Folds the bytes into one int, so that a header XORed with it reads back only under the
    /// same key.
    /// </summary>
    internal static int Compute(byte[] data)
    {
      int sum = 0x1505;
      if (data != null)
      {
        foreach (byte value in data)
          sum = unchecked(sum * 33 + value);
      }
      return sum;
    }
  }

  internal static class LicenseCrypto
  {
    /// <summary>
    /// Encrypts data from offset on, zero-padded to a 16-byte multiple.
    /// </summary>
    internal static byte[] EncryptBlocks(byte[] key, byte[] data, int offset)
    {
      int length = data.Length - offset;
      byte[] padded = new byte[(length + 15) >> 4 << 4];
      Buffer.BlockCopy(data, offset, padded, 0, length);
      using (ICryptoTransform transform = CreateCipher(key).CreateEncryptor())
        return transform.TransformFinalBlock(padded, 0, padded.Length);
    }

    /// <summary>
    /// Decrypts the blocks from offset on and returns the first length bytes.
    /// </summary>
    internal static byte[] DecryptBlocks(byte[] key, byte[] data, int offset, int length)
    {
      int count = (data.Length - offset) >> 4 << 4;
      byte[] plain;
      using (ICryptoTransform transform = CreateCipher(key).CreateDecryptor())
        plain = transform.TransformFinalBlock(data, offset, count);
      byte[] result = new byte[Math.Min(length, plain.Length)];
      Buffer.BlockCopy(plain, 0, result, 0, result.Length);
      return result;
    }

    private static SymmetricAlgorithm CreateCipher(byte[] key)
    {
      Aes aes = Aes.Create();
      aes.Mode = CipherMode.CBC;
      aes.Padding = PaddingMode.None;
      aes.Key = key;
      aes.IV = new byte[16];
      return aes;
    }
  }
}
