using System.IO;
using System.IO.Compression;
using System.Text;
using LiteNetLib.Utils;
using Newtonsoft.Json;

namespace CHNet
{
	/// <summary>
	/// A player's profile: the public settings of the entity as JSON. A full profile replaces a remote
	/// entity's settings, an update patches them; either way the entity stays remote. The JSON is
	/// deflated so a profile fits in the connect request.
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
			MemoryStream packed = new MemoryStream();
			using (DeflateStream deflate = new DeflateStream(packed, CompressionLevel.Optimal))
			{
				byte[] json = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(entity, JsonSettings));
				deflate.Write(json, 0, json.Length);
			}
			Data = packed.ToArray();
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
			using (StreamReader json = new StreamReader(new DeflateStream(new MemoryStream(Data), CompressionMode.Decompress), Encoding.UTF8))
			{
				JsonConvert.PopulateObject(json.ReadToEnd(), entity, JsonSettings);
			}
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
