/*
 * Computes an MD5 digest incrementally. ProcessBlock takes input four bytes at a time and packs
 * them into a sixteen-word buffer, and a full buffer is handed to FlushBlock. Transform runs four
 * rounds of sixteen steps over the buffer, adds the result into the four running state words and
 * clears the buffer for the next block. SetBitCount puts the 64-bit message length in the last two
 * words before the final block. FinalizeHash writes the state out as 16 bytes and resets for
 * reuse, and the copy constructor clones all state so a partial hash can be forked.
 */
using System;

namespace Devart.Cryptography
{
	internal sealed class IncrementalHasher : HashAlgorithmBase
	{
		/// <summary>
		/// Running chaining words A to D. Reset loads their starting values, and Transform adds
		/// each block's result into them with wrapping int arithmetic.
		/// </summary>
		private int stateA;

		private int stateB;

		private int stateC;

		private int stateD;

		/// <summary>
		/// The sixteen 32-bit message words of the block being filled; slots 14 and 15 receive the
		/// bit length for the last block.
		/// </summary>
		private int[] words;

		/// <summary>
		/// Next free slot in words, from 0 to 16. Reaching 16 triggers a flush, and Transform sets
		/// it back to 0.
		/// </summary>
		private int wordOffset;

		internal IncrementalHasher()
		{
			words = new int[16];
			ResetBuffer();
		}

		/// <summary>
		/// Copies the state words, the buffer contents and the offset, so the clone continues from
		/// the same point. words gets its own new array, so later input to one instance never
		/// changes the other.
		/// </summary>
		internal IncrementalHasher(IncrementalHasher other)
			: base(other)
		{
			words = new int[16];
			stateA = other.stateA;
			stateB = other.stateB;
			stateC = other.stateC;
			stateD = other.stateD;
			Array.Copy(other.words, 0, words, 0, other.words.Length);
			wordOffset = other.wordOffset;
		}

		internal override string HashName
		{
			get
			{
				return "MD5";
			}
		}

		internal override int HashSize()
		{
			return 16;
		}

		/// <summary>
		/// Packs four bytes as a little-endian int: bytes 01 02 03 04 become 0x04030201. The caller
		/// must supply input with at least offset + 3 in range.
		/// </summary>
		internal override void ProcessBlock(byte[] input, int offset)
		{
			words[wordOffset++] = (input[offset] & 0xFF) | ((input[offset + 1] & 0xFF) << 8) | ((input[offset + 2] & 0xFF) << 16) | ((input[offset + 3] & 0xFF) << 24);
			// The sixteenth word completes a 64-byte block, which is flushed at once so the next
			// call starts a fresh block.
			if (wordOffset == 16)
			{
				FlushBlock();
			}
		}

		internal override void SetBitCount(long bitCount)
		{
			// Slots 14 and 15 are reserved for the length. If the block has already been filled
			// past slot 14, that block is flushed first so the length lands in an empty block.
			if (wordOffset > 14)
			{
				FlushBlock();
			}
			// Low 32 bits go to words[14] and high bits to words[15]; a length of 0x100000008 bits
			// gives 8 and 1.
			words[14] = (int)(bitCount & 0xFFFFFFFFu);
			words[15] = (int)(bitCount >> 32);
		}

		/// <summary>
		/// Writes value least significant byte first, the same order ProcessBlock reads, so the
		/// digest bytes match the little-endian state words.
		/// </summary>
		private void WriteWord(int value, byte[] output, int offset)
		{
			output[offset] = (byte)value;
			output[offset + 1] = (byte)((uint)value >> 8);
			output[offset + 2] = (byte)((uint)value >> 16);
			output[offset + 3] = (byte)((uint)value >> 24);
		}

		/// <summary>
		/// Finish runs before the state is read so the last block is included. output needs 16
		/// bytes from offset, filled A, B, C, D in order. ResetBuffer afterwards readies the
		/// instance for a new message, and the return value is the byte count.
		/// </summary>
		internal override int FinalizeHash(byte[] output, int offset)
		{
			Finish();
			WriteWord(stateA, output, offset);
			WriteWord(stateB, output, offset + 4);
			WriteWord(stateC, output, offset + 8);
			WriteWord(stateD, output, offset + 12);
			ResetBuffer();
			return 16;
		}

		/// <summary>
		/// Clears the base class buffer first, then loads the four starting state words and zeroes
		/// the word buffer and its offset.
		/// </summary>
		internal override void Reset()
		{
			base.ResetBuffer();
			stateA = 1732584193;
			stateB = -271733879;
			stateC = -1732584194;
			stateD = 271733878;
			wordOffset = 0;
			for (int i = 0; i != words.Length; i++)
			{
				words[i] = 0;
			}
		}

		/// <summary>
		/// The uint cast makes the right shift logical, so the wrapped high bits are not filled
		/// with the sign. Counts used here are 4 to 23, so 32 - count stays inside the shift range.
		/// </summary>
		private int RotateLeft(int value, int count)
		{
			return (value << count) | (int)((uint)value >> 32 - count);
		}

		/// <summary>
		/// Bitwise select: each result bit comes from v where u has a 1 and from w where u has a 0.
		/// </summary>
		private int FuncF(int u, int v, int w)
		{
			return (u & v) | (~u & w);
		}

		/// <summary>
		/// Select on w: each bit comes from u where w has a 1 and from v where w has a 0.
		/// </summary>
		private int FuncG(int u, int v, int w)
		{
			return (u & w) | (v & ~w);
		}

		/// <summary>
		/// Parity: each result bit is 1 when an odd number of the three inputs have a 1 there.
		/// </summary>
		private int FuncH(int u, int v, int w)
		{
			return u ^ v ^ w;
		}

		private int FuncI(int u, int v, int w)
		{
			return v ^ (u | ~w);
		}

		/// <summary>
		/// Works on local copies, so the state stays unchanged until the whole block is mixed. Each
		/// step folds one message word, a constant and a rotation into one copy, and the copies
		/// take turns in the order A, D, C, B. Each of the four rounds uses its own function and
		/// its own order of message words.
		/// </summary>
		internal override void Transform()
		{
			int num = stateA;
			int num2 = stateB;
			int num3 = stateC;
			int num4 = stateD;
			num = RotateLeft(num + FuncF(num2, num3, num4) + words[0] + -680876936, 7) + num2;
			num4 = RotateLeft(num4 + FuncF(num, num2, num3) + words[1] + -389564586, 12) + num;
			num3 = RotateLeft(num3 + FuncF(num4, num, num2) + words[2] + 606105819, 17) + num4;
			num2 = RotateLeft(num2 + FuncF(num3, num4, num) + words[3] + -1044525330, 22) + num3;
			num = RotateLeft(num + FuncF(num2, num3, num4) + words[4] + -176418897, 7) + num2;
			num4 = RotateLeft(num4 + FuncF(num, num2, num3) + words[5] + 1200080426, 12) + num;
			num3 = RotateLeft(num3 + FuncF(num4, num, num2) + words[6] + -1473231341, 17) + num4;
			num2 = RotateLeft(num2 + FuncF(num3, num4, num) + words[7] + -45705983, 22) + num3;
			num = RotateLeft(num + FuncF(num2, num3, num4) + words[8] + 1770035416, 7) + num2;
			num4 = RotateLeft(num4 + FuncF(num, num2, num3) + words[9] + -1958414417, 12) + num;
			num3 = RotateLeft(num3 + FuncF(num4, num, num2) + words[10] + -42063, 17) + num4;
			num2 = RotateLeft(num2 + FuncF(num3, num4, num) + words[11] + -1990404162, 22) + num3;
			num = RotateLeft(num + FuncF(num2, num3, num4) + words[12] + 1804603682, 7) + num2;
			num4 = RotateLeft(num4 + FuncF(num, num2, num3) + words[13] + -40341101, 12) + num;
			num3 = RotateLeft(num3 + FuncF(num4, num, num2) + words[14] + -1502002290, 17) + num4;
			num2 = RotateLeft(num2 + FuncF(num3, num4, num) + words[15] + 1236535329, 22) + num3;
			num = RotateLeft(num + FuncG(num2, num3, num4) + words[1] + -165796510, 5) + num2;
			num4 = RotateLeft(num4 + FuncG(num, num2, num3) + words[6] + -1069501632, 9) + num;
			num3 = RotateLeft(num3 + FuncG(num4, num, num2) + words[11] + 643717713, 14) + num4;
			num2 = RotateLeft(num2 + FuncG(num3, num4, num) + words[0] + -373897302, 20) + num3;
			num = RotateLeft(num + FuncG(num2, num3, num4) + words[5] + -701558691, 5) + num2;
			num4 = RotateLeft(num4 + FuncG(num, num2, num3) + words[10] + 38016083, 9) + num;
			num3 = RotateLeft(num3 + FuncG(num4, num, num2) + words[15] + -660478335, 14) + num4;
			num2 = RotateLeft(num2 + FuncG(num3, num4, num) + words[4] + -405537848, 20) + num3;
			num = RotateLeft(num + FuncG(num2, num3, num4) + words[9] + 568446438, 5) + num2;
			num4 = RotateLeft(num4 + FuncG(num, num2, num3) + words[14] + -1019803690, 9) + num;
			num3 = RotateLeft(num3 + FuncG(num4, num, num2) + words[3] + -187363961, 14) + num4;
			num2 = RotateLeft(num2 + FuncG(num3, num4, num) + words[8] + 1163531501, 20) + num3;
			num = RotateLeft(num + FuncG(num2, num3, num4) + words[13] + -1444681467, 5) + num2;
			num4 = RotateLeft(num4 + FuncG(num, num2, num3) + words[2] + -51403784, 9) + num;
			num3 = RotateLeft(num3 + FuncG(num4, num, num2) + words[7] + 1735328473, 14) + num4;
			num2 = RotateLeft(num2 + FuncG(num3, num4, num) + words[12] + -1926607734, 20) + num3;
			num = RotateLeft(num + FuncH(num2, num3, num4) + words[5] + -378558, 4) + num2;
			num4 = RotateLeft(num4 + FuncH(num, num2, num3) + words[8] + -2022574463, 11) + num;
			num3 = RotateLeft(num3 + FuncH(num4, num, num2) + words[11] + 1839030562, 16) + num4;
			num2 = RotateLeft(num2 + FuncH(num3, num4, num) + words[14] + -35309556, 23) + num3;
			num = RotateLeft(num + FuncH(num2, num3, num4) + words[1] + -1530992060, 4) + num2;
			num4 = RotateLeft(num4 + FuncH(num, num2, num3) + words[4] + 1272893353, 11) + num;
			num3 = RotateLeft(num3 + FuncH(num4, num, num2) + words[7] + -155497632, 16) + num4;
			num2 = RotateLeft(num2 + FuncH(num3, num4, num) + words[10] + -1094730640, 23) + num3;
			num = RotateLeft(num + FuncH(num2, num3, num4) + words[13] + 681279174, 4) + num2;
			num4 = RotateLeft(num4 + FuncH(num, num2, num3) + words[0] + -358537222, 11) + num;
			num3 = RotateLeft(num3 + FuncH(num4, num, num2) + words[3] + -722521979, 16) + num4;
			num2 = RotateLeft(num2 + FuncH(num3, num4, num) + words[6] + 76029189, 23) + num3;
			num = RotateLeft(num + FuncH(num2, num3, num4) + words[9] + -640364487, 4) + num2;
			num4 = RotateLeft(num4 + FuncH(num, num2, num3) + words[12] + -421815835, 11) + num;
			num3 = RotateLeft(num3 + FuncH(num4, num, num2) + words[15] + 530742520, 16) + num4;
			num2 = RotateLeft(num2 + FuncH(num3, num4, num) + words[2] + -995338651, 23) + num3;
			num = RotateLeft(num + FuncI(num2, num3, num4) + words[0] + -198630844, 6) + num2;
			num4 = RotateLeft(num4 + FuncI(num, num2, num3) + words[7] + 1126891415, 10) + num;
			num3 = RotateLeft(num3 + FuncI(num4, num, num2) + words[14] + -1416354905, 15) + num4;
			num2 = RotateLeft(num2 + FuncI(num3, num4, num) + words[5] + -57434055, 21) + num3;
			num = RotateLeft(num + FuncI(num2, num3, num4) + words[12] + 1700485571, 6) + num2;
			num4 = RotateLeft(num4 + FuncI(num, num2, num3) + words[3] + -1894986606, 10) + num;
			num3 = RotateLeft(num3 + FuncI(num4, num, num2) + words[10] + -1051523, 15) + num4;
			num2 = RotateLeft(num2 + FuncI(num3, num4, num) + words[1] + -2054922799, 21) + num3;
			num = RotateLeft(num + FuncI(num2, num3, num4) + words[8] + 1873313359, 6) + num2;
			num4 = RotateLeft(num4 + FuncI(num, num2, num3) + words[15] + -30611744, 10) + num;
			num3 = RotateLeft(num3 + FuncI(num4, num, num2) + words[6] + -1560198380, 15) + num4;
			num2 = RotateLeft(num2 + FuncI(num3, num4, num) + words[13] + 1309151649, 21) + num3;
			num = RotateLeft(num + FuncI(num2, num3, num4) + words[4] + -145523070, 6) + num2;
			num4 = RotateLeft(num4 + FuncI(num, num2, num3) + words[11] + -1120210379, 10) + num;
			num3 = RotateLeft(num3 + FuncI(num4, num, num2) + words[2] + 718787259, 15) + num4;
			num2 = RotateLeft(num2 + FuncI(num3, num4, num) + words[9] + -343485551, 21) + num3;
			// Adds the block's result into the state; int overflow wraps, and that wrap is part of
			// the arithmetic.
			stateA += num;
			stateB += num2;
			stateC += num3;
			stateD += num4;
			// Zeroing the buffer means a short final block, padded only partway, still sees zeros
			// in its unused slots.
			wordOffset = 0;
			for (int i = 0; i != words.Length; i++)
			{
				words[i] = 0;
			}
		}
	}
}
