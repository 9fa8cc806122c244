using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using LiteNetLib;
using LiteNetLib.Utils;
using UnityEngine;

/// <summary>
/// The server browser: asks this machine's default port and each known address (the `servers`
/// setting) for servers, and lists the servers of this game version that answer. Nothing is
/// broadcast beyond this machine.
/// </summary>
public class ʷʸʴʳʻˁʾˀʾʳʽ
{
	public const string DiscoveryRequestTag = "CHNET_DISCOVERY";

	public const string DiscoveryAnswerTag = "CHNET_SERVER";

	private readonly List<ServerEntry> servers = new List<ServerEntry>();

	private readonly List<IPEndPoint> addresses = new List<IPEndPoint>();

	private readonly EventBasedNetListener listener = new EventBasedNetListener();

	private readonly NetManager manager;

	private string version = string.Empty;

	public ʷʸʴʳʻˁʾˀʾʳʽ()
	{
		manager = new NetManager(listener)
		{
			UnconnectedMessagesEnabled = true
		};
		listener.NetworkReceiveUnconnectedEvent += OnAnswer;
		addresses.Add(new IPEndPoint(IPAddress.Loopback, ConnectionSettings.DefaultPort));
	}

	/// <summary>
	/// The list shown by the menu; sorting or clearing it changes what the next poll adds to.
	/// </summary>
	public List<ServerEntry> ʳʼʴʼʸʳʼʾʲʴʵ()
	{
		return servers;
	}

	/// <summary>
	/// Adds "host" or "host:port" entries; empty and unresolvable ones are skipped.
	/// </summary>
	public void ʻʹʹʶʺʴʽʵʶʽʹ(string[] entries)
	{
		if (entries == null)
		{
			return;
		}
		foreach (string entry in entries)
		{
			IPEndPoint endPoint = Parse(entry);
			if (endPoint != null && !addresses.Contains(endPoint))
			{
				addresses.Add(endPoint);
			}
		}
	}

	/// <summary>
	/// Only servers answering with this version hash are listed.
	/// </summary>
	public void ʺʷʻʲʴʺʷʺʺʶʴ(string versionHash)
	{
		version = versionHash ?? string.Empty;
	}

	public void ʴʵʾˀʾʺˀˁʽʵʹ()
	{
		if (manager.IsRunning)
		{
			manager.PollEvents();
		}
	}

	public void ʿʻʸʹʵʸʼʷʲʵʲ()
	{
		if (!manager.IsRunning && !manager.Start())
		{
			Debug.LogWarning("Server browser could not open a socket");
			return;
		}
		NetDataWriter writer = new NetDataWriter();
		writer.Put(DiscoveryRequestTag);
		writer.Put(version);
		foreach (IPEndPoint endPoint in addresses)
		{
			manager.SendUnconnectedMessage(writer, endPoint);
		}
	}

	public void ʸʳʽʵʼʶʸˁˀʼʷ()
	{
		manager.Stop();
	}

	private void OnAnswer(IPEndPoint from, NetPacketReader reader, UnconnectedMessageType messageType)
	{
		string tag;
		if (!reader.TryGetString(out tag) || tag != DiscoveryAnswerTag)
		{
			return;
		}
		ServerEntry entry = new ServerEntry
		{
			ʾʴʸʻʻʻʾʼʺʾʽ = reader.GetString(),
			ʲʺʸʼʴʾʺʴʵʻʶ = (GameMode)reader.GetByte(),
			ʺʵʾˁʺʶʲʴʸʳʳ = reader.GetInt(),
			ʺʲˀʺʳʹˀʶʾʻʽ = reader.GetInt(),
			ʻʶʷʲʻʻʶʵʽʴˀ = reader.GetInt(),
			ʽʹʹʷʴˁˀˀʳʻˀ = reader.GetInt(),
			ˁʻʻʵʳʺʼʾʼʸʼ = reader.GetBool(),
			ʼʹʶʺʸʸʹʻʵʴʺ = reader.GetBool(),
			ʶʾʿʶʻʶʼʻʽʿʿ = new IPEndPoint(from.Address, from.Port)
		};
		if (reader.GetString() != version)
		{
			return;
		}
		// A server answering both the broadcast and a direct request is listed once, with its
		// latest state.
		int index = servers.FindIndex(server => server.ʶʾʿʶʻʶʼʻʽʿʿ.Equals(entry.ʶʾʿʶʻʶʼʻʽʿʿ));
		if (index >= 0)
		{
			servers[index] = entry;
		}
		else
		{
			servers.Add(entry);
		}
	}

	private static IPEndPoint Parse(string entry)
	{
		if (string.IsNullOrWhiteSpace(entry))
		{
			return null;
		}
		string host = entry.Trim();
		int port = ConnectionSettings.DefaultPort;
		int colon = host.LastIndexOf(':');
		if (colon > 0 && host.IndexOf(':') == colon)
		{
			if (!int.TryParse(host.Substring(colon + 1), out port))
			{
				return null;
			}
			host = host.Substring(0, colon);
		}
		IPAddress address;
		if (!IPAddress.TryParse(host, out address))
		{
			try
			{
				IPAddress[] found = Dns.GetHostAddresses(host);
				address = found.Length > 0 ? found[0] : null;
			}
			catch (SocketException)
			{
				address = null;
			}
		}
		return address != null ? new IPEndPoint(address, port) : null;
	}
}
