using System;

/// <summary>
/// The key schedule of encrypted song packages. Such packages are not supported: every call
/// refuses, so the package is reported unreadable.
/// </summary>
public static class HeaderCipher
{
	public static ulong DecodeLength(ulong encodedLength, ulong key)
	{
		throw new NotSupportedException("Encrypted song packages are not supported");
	}
}
