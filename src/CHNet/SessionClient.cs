using LiteNetLib.Utils;

/// <summary>
/// The session link opened beside a lobby: it sends its request (code and version hash) to the
/// server as an unconnected message and stays active until terminated.
/// </summary>
public class SessionClient : IConnectionClient
{
	private readonly RequestBuilderFactory.SessionRequest request;

	private readonly FileCache cache;

	public SessionClient(IRequestBuilder request, ConnectionSettings settings, FileCache cache)
	{
		this.request = (RequestBuilderFactory.SessionRequest)request;
		this.cache = cache;
	}

	/// <summary>
	/// False when there is no server to send to, the cache folder cannot be made or the socket does
	/// not start.
	/// </summary>
	public bool Connect()
	{
		if (string.IsNullOrEmpty(request.Address) || request.Port == 0 || !cache.Prepare() || !LobbyNetwork.Initialize())
		{
			return false;
		}
		NetDataWriter writer = new NetDataWriter();
		writer.Put(SessionRequestTag);
		writer.Put(request.Code);
		writer.Put(request.Version ?? string.Empty);
		LobbyNetwork.SendUnconnected(writer, request.Address, request.Port);
		BeginSession();
		return true;
	}

	public const string SessionRequestTag = "CHNET_SESSION";
}
