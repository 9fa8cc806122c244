/*
 * Wraps one LiteNetLib NetManager for a client that talks to a single server peer, and forwards
 * every socket event to the owning IConnectionClient. Initialize must run before Connect or
 * SendUnconnected, because both use the manager directly; Send only goes out while that peer is
 * connected. Events, including received messages, reach the owner only from inside Poll, since
 * PollEvents is what raises them. Inbound connection requests are always rejected, and Stop drops
 * both the manager and the peer, so a later Initialize builds everything afresh.
 */
using System.Net;
using System.Net.Sockets;
using LiteNetLib;
using LiteNetLib.Utils;

namespace CHNet
{
	/// <summary>
	/// The client's socket: a LiteNetLib manager with two channels that passes its events to the
	/// owning client.
	/// </summary>
	public class LobbyNetwork : INetEventListener
	{
		private readonly IConnectionClient owner;

		private NetManager manager;

		private NetPeer server;

		/// <summary>
		/// The value is kept here as well as on the manager, so a value set before Initialize is
		/// applied when the manager is created.
		/// </summary>
		private int updateTime = 15;

		public LobbyNetwork(IConnectionClient owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// Milliseconds between the socket's own update ticks.
		/// </summary>
		public int UpdateTime
		{
			get
			{
				return updateTime;
			}
			set
			{
				updateTime = value;
				if (manager != null)
				{
					manager.UpdateTime = value;
				}
			}
		}

		public bool Initialize()
		{
			// A running manager is reused, so repeated calls are harmless; a stopped or absent one
			// is replaced with a fresh manager.
			if (manager != null && manager.IsRunning)
			{
				return true;
			}
			// AutoRecycle is off, so readers are not returned to the pool automatically: the
			// unconnected handler recycles its own reader, while OnNetworkReceive hands its reader
			// to the owner.
			manager = new NetManager(this)
			{
				ChannelsCount = 2,
				AutoRecycle = false,
				UnconnectedMessagesEnabled = true,
				UpdateTime = updateTime
			};
			return manager.Start();
		}

		public void Connect(IPEndPoint endPoint, NetDataWriter connectData)
		{
			// The returned peer is the only one Send writes to; connecting again replaces it.
			server = manager.Connect(endPoint, connectData);
		}

		public void Connect(string address, int port, NetDataWriter connectData)
		{
			server = manager.Connect(address, port, connectData);
		}

		public void SendUnconnected(NetDataWriter writer, string address, int port)
		{
			manager.SendUnconnectedMessage(writer, address, port);
		}

		public void Poll()
		{
			if (manager != null)
			{
				manager.PollEvents();
			}
		}

		public void Send(NetDataWriter writer, byte channel, DeliveryMode mode)
		{
			if (server != null && server.ConnectionState == LiteNetLib.ConnectionState.Connected)
			{
				server.Send(writer, channel, ToMethod(mode));
			}
		}

		public void Stop()
		{
			if (manager != null)
			{
				manager.Stop();
			}
			manager = null;
			server = null;
		}

		private static DeliveryMethod ToMethod(DeliveryMode mode)
		{
			switch (mode)
			{
				case DeliveryMode.ReliableUnordered:
				case DeliveryMode.Reliable:
					return DeliveryMethod.ReliableUnordered;
				case DeliveryMode.ReliableSequenced:
					return DeliveryMethod.ReliableSequenced;
				case DeliveryMode.Sequenced:
					return DeliveryMethod.Sequenced;
				default:
					return DeliveryMethod.ReliableOrdered;
			}
		}

		void INetEventListener.OnPeerConnected(NetPeer peer)
		{
			owner.OnConnectSuccess(new NetConnection());
		}

		void INetEventListener.OnPeerDisconnected(NetPeer peer, DisconnectInfo disconnectInfo)
		{
			// A disconnect is reported as a failure only while the owner says it is active;
			// otherwise it is dropped silently.
			if (owner.IsActive())
			{
				owner.OnConnectionFailed(new NetConnection(), disconnectInfo);
			}
		}

		void INetEventListener.OnNetworkError(IPEndPoint endPoint, SocketError socketError)
		{
			owner.OnSystemMessage("networkerror", "FF0000");
		}

		void INetEventListener.OnNetworkReceive(NetPeer peer, NetPacketReader reader, byte channelNumber, DeliveryMethod deliveryMethod)
		{
			owner.Receive(reader);
		}

		void INetEventListener.OnNetworkReceiveUnconnected(IPEndPoint remoteEndPoint, NetPacketReader reader, UnconnectedMessageType messageType)
		{
			owner.OnConnectionRequest(remoteEndPoint, reader, messageType);
			reader.Recycle();
		}

		void INetEventListener.OnNetworkLatencyUpdate(NetPeer peer, int latency)
		{
		}

		/// <summary>
		/// Every incoming connection request is refused, so this socket only ever has the peer it
		/// connected to itself.
		/// </summary>
		void INetEventListener.OnConnectionRequest(ConnectionRequest request)
		{
			request.Reject();
		}

		void INetEventListener.OnMessageDelivered(NetPeer peer, object userData)
		{
		}

		void INetEventListener.OnNtpResponse(NtpPacket packet)
		{
		}

		void INetEventListener.OnPeerAddressChanged(NetPeer peer, IPEndPoint previousAddress)
		{
		}
	}
}
