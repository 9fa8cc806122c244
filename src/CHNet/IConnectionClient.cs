using System;
using System.Collections.Generic;
using System.Net;
using CHNet;
using LiteNetLib;
using LiteNetLib.Utils;
using UnityEngine;

/// <summary>
/// Base of the clients the network manager polls. It owns the socket, the packet reader and the table
/// of menu handlers; each incoming message goes to the handler registered for its type, first the
/// client's own, then the current menu handler's.
/// </summary>
public abstract class IConnectionClient
{
	protected Dictionary<MenuAction, IMessageHandler> menuHandlers = new Dictionary<MenuAction, IMessageHandler>();

	protected MenuStatePacket menuStatePacket = new MenuStatePacket();

	private readonly SettingsStore packetProcessor = new SettingsStore();

	private readonly NetDataWriter connectWriter = new NetDataWriter();

	private readonly NetDataWriter sendWriter = new NetDataWriter();

	private IMessageHandler currentHandler;

	private MenuAction? handledAction;

	private bool active;

	protected IConnectionClient()
	{
		LobbyNetwork = new LobbyNetwork(this);
		NetworkHub = new NetworkHub();
	}

	protected LobbyNetwork LobbyNetwork { get; private set; }

	protected NetworkHub NetworkHub { get; private set; }

	public bool IsActive()
	{
		return active;
	}

	/// <summary>
	/// Creates the handlers, registers every packet handler and enters the online menu's handler.
	/// </summary>
	protected void BeginSession()
	{
		active = true;
		RegisterSerializers();
		RegisterHandlers();
		foreach (IMessageHandler handler in menuHandlers.Values)
		{
			handler.Attach();
		}
		IMessageHandler first;
		if (menuHandlers.TryGetValue(MenuAction.OnlineMenu, out first))
		{
			SwitchHandler(first);
		}
	}

	public void Terminate()
	{
		active = false;
		currentHandler = null;
		LobbyNetwork.Stop();
	}

	/// <summary>
	/// One poll of the socket, which runs the handlers of every message that arrived, then one update
	/// of the current menu handler.
	/// </summary>
	public void PerformNetworkCycle()
	{
		if (!active)
		{
			return;
		}
		LobbyNetwork.Poll();
		if (active && currentHandler != null)
		{
			currentHandler.OnUpdate();
		}
	}

	public IMessageHandler GetCurrentHandler()
	{
		return currentHandler;
	}

	/// <summary>
	/// True when the action names a menu with a handler, or the current handler took the last action.
	/// </summary>
	public bool HasHandler(MenuAction action)
	{
		return menuHandlers.ContainsKey(action) || handledAction == action;
	}

	/// <summary>
	/// The handler registered for the action, else the current one (components living in a menu's
	/// scene reach that menu's handler this way).
	/// </summary>
	public IMessageHandler InitializeSync(MenuAction action)
	{
		IMessageHandler handler;
		return menuHandlers.TryGetValue(action, out handler) ? handler : currentHandler;
	}

	public SettingsStore GetPacketProcessor()
	{
		return packetProcessor;
	}

	public SettingsStore ʲʶʷʵʲʵˀʿʶˁʾ()
	{
		return GetPacketProcessor();
	}

	public NetDataWriter GetConnectWriter()
	{
		return connectWriter;
	}

	/// <summary>
	/// Writes the message type, then the packet, and sends it to the server.
	/// </summary>
	public void SendPacket(INetMessage packet, DeliveryMode mode, byte channel)
	{
		sendWriter.Reset();
		sendWriter.Put((byte)packet.MessageType);
		packet.Serialize(sendWriter);
		LobbyNetwork.Send(sendWriter, channel, mode);
	}

	public void Send(INetMessage packet, DeliveryMode mode, byte channel)
	{
		SendPacket(packet, mode, channel);
	}

	public void ˀˁʲʼʽʽʸʺʾʹʺ(INetMessage packet, DeliveryMode mode, byte channel)
	{
		SendPacket(packet, mode, channel);
	}

	protected virtual void RegisterSerializers()
	{
	}

	protected virtual void RegisterHandlers()
	{
	}

	/// <summary>
	/// Reads the menu the server moves the lobby to: a menu with its own handler becomes current,
	/// any other action goes to the current handler.
	/// </summary>
	protected virtual void OnLeave()
	{
		packetProcessor.ReadInto(menuStatePacket);
		MenuAction action = menuStatePacket.Action;
		handledAction = null;
		IMessageHandler next;
		if (menuHandlers.TryGetValue(action, out next))
		{
			SwitchHandler(next);
			return;
		}
		if (currentHandler != null && currentHandler.HandleAction(action))
		{
			handledAction = action;
		}
	}

	private void SwitchHandler(IMessageHandler next)
	{
		if (currentHandler != null)
		{
			currentHandler.OnExit();
		}
		currentHandler = next;
		next.Initialize();
	}

	public virtual void OnServerMessage(string message)
	{
	}

	public virtual void OnSystemMessage(string message, string color)
	{
	}

	public virtual void OnConnectSuccess(NetConnection connection)
	{
	}

	public virtual void OnPacketReceived(ReceivedMessage message)
	{
		message.Recycle();
	}

	public virtual void OnConnectionRequest(IPEndPoint remoteEndPoint, NetPacketReader reader, UnconnectedMessageType messageType)
	{
	}

	public virtual void OnConnectionFailed(NetConnection connection, DisconnectInfo disconnectInfo)
	{
	}

	/// <summary>
	/// Hands one message from the server to its handler; an exception is logged like a script error
	/// so the rest of the poll goes on.
	/// </summary>
	internal void Receive(NetPacketReader reader)
	{
		try
		{
			if (reader.AvailableBytes > 0)
			{
				NetMessageType type = (NetMessageType)reader.GetByte();
				packetProcessor.SetSource(reader);
				if (type == NetMessageType.ServerMessage)
				{
					OnServerMessage(reader.GetString());
				}
				else if (!NetworkHub.Dispatch(type) && (currentHandler == null || !currentHandler.Hub.Dispatch(type)))
				{
					Debug.LogWarning("No handler for network message " + type);
				}
			}
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
		OnPacketReceived(new ReceivedMessage(reader));
	}
}
