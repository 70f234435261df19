/// <summary>
/// Hashes a string by xoring each UTF-16 char then multiplying; null returns 0.
/// </summary>
sealed class Fnv1aHasher
{
	internal static uint Hash(string value)
	{
		uint h = 0;
		if (value != null)
		{
			h = 2166136261u;
			for (int i = 0; i < value.Length; i++)
			{
				h = ((uint)value[i] ^ h) * 16777619u;
			}
		}
		return h;
	}
}
