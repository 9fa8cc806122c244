/// <summary>
/// A request of the session client: its code, the game's version hash and the server it goes to.
/// </summary>
public interface IRequestBuilder
{
	void SetRelativeCode(int code);

	void SetVersion(string version);

	void SetIP(string address);

	void SetPort(ushort port);
}
