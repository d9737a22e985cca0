/*
 * Finds the first match of a byte pattern at or after startIndex by comparing byte by byte, and
 * reports its position through index.
 */
namespace Common.Client
{
	public static class ByteArrayExtensions
	{
		public static bool TryIndexOf(this byte[] buffer, byte[] pattern, int startIndex, out int index)
		{
			index = -1;
			// An empty pattern never matches, because the inner loop never runs.
			for (int i = startIndex; i <= buffer.Length - pattern.Length; i++)
			{
				for (int j = 0; j <= pattern.Length - 1; j++)
				{
					if (buffer[i + j] != pattern[j])
					{
						break;
					}
					if (j + 1 == pattern.Length)
					{
						index = i;
						return true;
					}
				}
			}
			return false;
		}
	}
}
