namespace CHNet
{
	/// <summary>
	/// The link to the server.
	/// </summary>
	public class NetConnection
	{
	}
}
