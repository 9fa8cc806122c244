/// <summary>
/// Makes the requests the session client sends.
/// </summary>
public static class RequestBuilderFactory
{
	public static IRequestBuilder Create()
	{
		return new SessionRequest();
	}

	/// <summary>
	/// A request kept as plain values until the session client sends it.
	/// </summary>
	public class SessionRequest : IRequestBuilder
	{
		public int Code;

		public string Version;

		public string Address;

		public ushort Port;

		public void SetRelativeCode(int code)
		{
			Code = code;
		}

		public void SetVersion(string version)
		{
			Version = version;
		}

		public void SetIP(string address)
		{
			Address = address;
		}

		public void SetPort(ushort port)
		{
			Port = port;
		}
	}
}
