/// <summary>
/// Computes a 32-bit FNV-1a hash over UTF-16 chars; null gives 0, empty gives 2166136261.
/// </summary>
internal sealed class StringHasher
{
	internal static uint ComputeFnvHash(string value)
	{
		uint hash = default(uint);
		if (value != null)
		{
			hash = 2166136261;
			for (int i = 0; i < value.Length; i++)
			{
				hash = (value[i] ^ hash) * 16777619;
			}
		}
		return hash;
	}
}
