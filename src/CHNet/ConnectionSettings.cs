using System.Net;

/// <summary>
/// Where and how to join a lobby: the server's address and port (or an end point found by the server
/// browser), the password and whether to join as a spectator.
/// </summary>
public class ConnectionSettings
{
	public const ushort DefaultPort = 14242;

	private string address = "127.0.0.1";

	private ushort port = DefaultPort;

	private string password = string.Empty;

	private IPEndPoint endPoint;

	public bool Spectating;

	public IPEndPoint EndPoint
	{
		get
		{
			return endPoint;
		}
		set
		{
			endPoint = value;
			if (value != null)
			{
				address = value.Address.ToString();
				port = (ushort)value.Port;
			}
		}
	}

	public IPEndPoint ʿʽʻʿʴʼʸʽʺʹʺ
	{
		get
		{
			return EndPoint;
		}
		set
		{
			EndPoint = value;
		}
	}

	public void SetLocal(bool local)
	{
	}

	public void SetServerAddress(string value)
	{
		address = value;
		endPoint = null;
	}

	public string GetServerAddress()
	{
		return address;
	}

	public void SetServerPort(ushort value)
	{
		port = value;
		endPoint = null;
	}

	public ushort GetServerPort()
	{
		return port;
	}

	public void SetAddress(string value)
	{
		SetServerAddress(value);
	}

	public string GetAddress()
	{
		return GetServerAddress();
	}

	public ushort GetPort()
	{
		return GetServerPort();
	}

	public void SetPassword(string value)
	{
		password = value ?? string.Empty;
	}

	public string GetPassword()
	{
		return password;
	}

	public bool IsSpectating()
	{
		return Spectating;
	}
}
