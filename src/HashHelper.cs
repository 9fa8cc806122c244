using System.Text;

public static class HashHelper
{
	/// <summary>
	/// Lower-case hexadecimal, two digits a byte.
	/// </summary>
	public static string ToHexString(byte[] bytes)
	{
		StringBuilder text = new StringBuilder(bytes.Length * 2);
		foreach (byte b in bytes)
		{
			text.Append(b.ToString("x2"));
		}
		return text.ToString();
	}
}
