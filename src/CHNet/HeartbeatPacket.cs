namespace CHNet
{
	/// <summary>
	/// Keeps an idle lobby link alive; carries nothing.
	/// </summary>
	public class HeartbeatPacket : NetworkMessage
	{
		public override NetMessageType MessageType
		{
			get
			{
				return NetMessageType.Heartbeat;
			}
		}
	}
}
