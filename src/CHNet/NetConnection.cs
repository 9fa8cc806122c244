using System.Net;
using LiteNetLib;

namespace CHNet
{
	/// <summary>
	/// The link to the server.
	/// </summary>
	public class NetConnection
	{
		private readonly NetPeer peer;

		public NetConnection(NetPeer peer)
		{
			this.peer = peer;
		}

		public IPEndPoint EndPoint
		{
			get
			{
				return peer;
			}
		}
	}
}
