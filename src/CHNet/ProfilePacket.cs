using System.Text;
using LiteNetLib.Utils;
using Newtonsoft.Json;

namespace CHNet
{
	/// <summary>
	/// A player's profile: the public settings of the entity as JSON. A full profile replaces a remote
	/// entity's settings, an update patches them; either way the entity stays remote.
	/// </summary>
	public class ProfilePacket : NetworkMessage
	{
		internal static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
		{
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			MaxDepth = 8,
			Error = (sender, args) => args.ErrorContext.Handled = true
		};

		public byte SlotIndex;

		public bool IsUpdate;

		public byte[] Data = new byte[0];

		public override NetMessageType MessageType
		{
			get
			{
				return NetMessageType.ProfileUpdate;
			}
		}

		public void WriteProfile(PlayerEntity entity)
		{
			IsUpdate = false;
			Data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(entity, JsonSettings));
		}

		public void WriteUpdate(PlayerEntity entity)
		{
			WriteProfile(entity);
			IsUpdate = true;
		}

		public void ReadProfile(PlayerEntity entity, bool forceRighty)
		{
			ApplyTo(entity);
			if (forceRighty)
			{
				entity.leftyFlip.CurrentValue = 0;
			}
		}

		public void ApplyTo(PlayerEntity entity)
		{
			if (entity == null || Data.Length == 0)
			{
				return;
			}
			JsonConvert.PopulateObject(Encoding.UTF8.GetString(Data), entity, JsonSettings);
			entity.isRemotePlayer = true;
		}

		public override void Serialize(NetDataWriter writer)
		{
			writer.Put(SlotIndex);
			writer.Put(IsUpdate);
			writer.PutBytesWithLength(Data);
		}

		public override void Deserialize(NetDataReader reader)
		{
			SlotIndex = reader.GetByte();
			IsUpdate = reader.GetBool();
			Data = reader.GetBytesWithLength();
		}
	}
}
