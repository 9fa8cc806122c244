using System.Collections.Generic;
using System.Security.Cryptography;

/// <summary>
/// The 64-byte integrity hash of a package's audio data.
/// </summary>
public static class HashHelpers
{
	/// <summary>
	/// SHA-512 over the buffers in order.
	/// </summary>
	public static byte[] ComputeHash(List<byte[]> buffers)
	{
		using (IncrementalHash hash = IncrementalHash.CreateHash(HashAlgorithmName.SHA512))
		{
			foreach (byte[] buffer in buffers)
			{
				if (buffer != null)
				{
					hash.AppendData(buffer);
				}
			}
			return hash.GetHashAndReset();
		}
	}

	public static bool HashEquals(byte[] first, byte[] second)
	{
		if (first == null || second == null || first.Length != second.Length)
		{
			return false;
		}
		return CryptographicOperations.FixedTimeEquals(first, second);
	}
}
