using LiteNetLib;

namespace CHNet
{
	/// <summary>
	/// A message that has been handled; Recycle gives its buffer back to the socket.
	/// </summary>
	public class ReceivedMessage
	{
		private NetPacketReader reader;

		public ReceivedMessage(NetPacketReader reader)
		{
			this.reader = reader;
		}

		public void Recycle()
		{
			if (reader != null)
			{
				reader.Recycle();
				reader = null;
			}
		}
	}
}
