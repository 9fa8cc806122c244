using System;

/// <summary>
/// The block cipher of encrypted song packages. Such packages are not supported: every call
/// refuses, so the package is reported unreadable.
/// </summary>
public static class ArchiveCipher
{
	public static byte[] Decode(byte[] data)
	{
		throw new NotSupportedException("Encrypted song packages are not supported");
	}
}
