/*
 * Opens an archive file through a memory map, checks and decodes its header, and exposes the
 * texture blocks and streams it holds. The constructor must run first. It walks the file in order:
 * key, encoded header length, header, payload, texture blocks, then streams. Along the way it
 * records dataOffset, BlockSizes and the block indices that the lookup methods rely on. Each
 * texture getter finds a block by adding up the sizes of the blocks before it, then inflates that
 * slice with Deflate and decodes it. Dispose and ReleaseResources free the streams and the
 * mapping, after which the getters can no longer read the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using Unity.Collections;
using UnityEngine;

public class TextureArchive : IDisposable
{
    /// <summary>
    /// Compared with the Version read from the decoded header; any other value makes the
    /// constructor stop early.
    /// </summary>
    public const uint FormatVersion = 20210228; // バージョン情報
    
    /// <summary>
    /// Kept open for the object's lifetime because the texture getters create views on it when
    /// called; Dispose sets it to null.
    /// </summary>
    public MemoryMappedFile MappedFile;
    
    public ArchiveCatalog Catalog;
    public byte[] Payload;
    public ulong[] TextureHashes;
    public ulong[] TextureSizes;
    public byte[] AudioHash;
    /// <summary>
    /// Each entry is one stream loaded from the tail of the file; their Data buffers, in order, are
    /// what the stored 64-byte hash is checked against.
    /// </summary>
    public StemStream[] Textures;
    
    public uint Version; // バージョン情報
    
    public AssetKind Contents;
    /// <summary>
    /// Byte length of each compressed block after the payload, in file order; a block starts at
    /// dataOffset plus the sizes of all earlier blocks.
    /// </summary>
    public ulong[] BlockSizes; // コンテンツの付加情報
    /// <summary>
    /// Index into BlockSizes, read from the header only when the matching flag is in Contents,
    /// otherwise left at zero.
    /// </summary>
    public int AlbumArtIndex;
    public int BackgroundIndex;
    
    /// <summary>
    /// File position just past the payload, where the first block begins.
    /// </summary>
    uint dataOffset; // データのベース位置
    
    int blockCount; // 付加情報の数
    
    // 得意情報を持っているかどうか
    public bool ContainsContent(AssetKind kind)
    {
        // True when any bit of kind is set, whereas the texture getters need every bit of kind.
        return (Contents & kind) != 0;
    }

    // 得意情報に応じた画像を取得する
    public Texture2D GetTexture(AssetKind kind)
    {
        // フラグを持っていない場合は、ファイル読む必要ない
        if ((Contents & kind) != kind)
            return null;
        
        // データ部分の開始地点から付加情報分移動しながら該当箇所を探す
        ulong position = dataOffset;
        ulong length = 0;
        int targetIndex = 0;
        // When kind has both bits, the album art index wins over the background index.
        if ((kind & AssetKind.ALBUM_ART) != 0)
        {
            targetIndex = AlbumArtIndex;
        }
        else if ((kind & AssetKind.BACKGROUND) != 0)
        {
            targetIndex = BackgroundIndex;
        }
        
        // Example: with dataOffset 500, BlockSizes {100, 40, 300} and targetIndex 2, position
        // grows to 640 and length ends as 300, so the view covers bytes 640 to 939.
        for (int i = 0; i < blockCount; ++i)
        {
            length = BlockSizes[i];
            if (i == targetIndex)
            {
                // ここでストップ。あとは必要な箇所を取り出すのみ。
                break;
            }
            position += length;
        }
        
        // The view is limited to exactly length bytes, so inflating cannot run into the next
        // block.
        using (MemoryMappedViewStream viewStream = MappedFile.CreateViewStream((long)position, (long)length, MemoryMappedFileAccess.Read))
        {
            using (MemoryStream output = new MemoryStream())
            {
                using (DeflateStream deflate = new DeflateStream(viewStream, CompressionMode.Decompress))
                {
                    deflate.CopyTo(output);
                }
                // The using blocks close the inflater, buffer and view before the decoded texture
                // is handed back.
                return GlobalVariables.DecodeTexture(output.ToArray(), false);
            }
        }
    }
    
    // 該当アドレスからデータをコピーする
    public unsafe void ReadBytes(MemoryMappedViewAccessor accessor, byte[] buffer, uint count, ref long offset)
    {
        // Rejects a null buffer, a count larger than the buffer, and any range running past the
        // view's capacity, so the raw copy below stays inside both.
        if (buffer == null || count > (uint)buffer.Length || offset < 0 || offset > accessor.Capacity - (long)count)
            throw new ArgumentOutOfRangeException(nameof(count));
        byte* pointer = null;
        // The pointer is held only for the single copy and released right after it.
        accessor.SafeMemoryMappedViewHandle.AcquirePointer(ref pointer);
        Unsafe.CopyBlockUnaligned(ref buffer[0], ref Unsafe.AsRef<byte>(pointer + offset), count);
        accessor.SafeMemoryMappedViewHandle.ReleasePointer();
        // Advancing offset lets calls in a row read regions that follow each other, e.g. offset 16
        // with count 200 leaves offset at 216.
        offset += (long)count;
    }

    public TextureArchive(string path)
    {
        // Any failure below disposes whatever was opened so far and rethrows, so a half-built
        // archive does not keep the file mapped.
        try
        {
            // ファイルからデータを取得し
            MappedFile = MemoryMappedFile.CreateFromFile(File.OpenRead(path), null, 0, MemoryMappedFileAccess.Read, HandleInheritability.None, false);
            using (MemoryMappedViewAccessor accessor = MappedFile.CreateViewAccessor(0, 0, MemoryMappedFileAccess.Read))
            {
                long offset = 0;
                // The first eight bytes are a key, with its byte order converted, used to decode
                // the next eight-byte header length.
                ulong key = ByteReader.ConvertEndian(accessor.ReadUInt64(offset));
                offset += Unsafe.SizeOf<ulong>();

                ulong headerLength = HeaderCipher.DecodeLength(accessor.ReadUInt64(offset), key);
                offset += Unsafe.SizeOf<ulong>();

                // The length is bounded by the bytes left in the view and by uint.MaxValue,
                // because ReadBytes takes a uint count.
                if (headerLength > (ulong)(accessor.Capacity - offset) || headerLength > uint.MaxValue)
                    throw new InvalidDataException("Invalid header length");

                Catalog = new ArchiveCatalog();
                byte[] header = new byte[headerLength];
                // 基本情報を取得
                ReadBytes(accessor, header, (uint)headerLength, ref offset);
                header = ArchiveCipher.Decode(header);
                int headerOffset = 0;
                // バージョンチェック
                Version = ByteReader.ReadUInt32(header, ref headerOffset);
                // On a version mismatch the constructor returns normally with only Version and
                // Catalog set and the arrays null, so callers must compare Version before using
                // the rest.
                if (Version != TextureArchive.FormatVersion)
                    return;
                
                Catalog.Read(header, ref headerOffset);
                
                long payloadLength = ByteReader.ReadInt64(header, ref headerOffset);
                int textureCount = ByteReader.ReadInt32(header, ref headerOffset);
                // Header fields must be read in exactly this order; the two index fields exist
                // only when their flags are set, so Contents decides the rest of the layout.
                Contents = (AssetKind)ByteReader.ReadFlags(header, ref headerOffset);
                blockCount = ByteReader.ReadInt32(header, ref headerOffset);
                if ((Contents & AssetKind.ALBUM_ART) != 0)
                {
                    AlbumArtIndex = ByteReader.ReadInt32(header, ref headerOffset);
                }
                if ((Contents & AssetKind.BACKGROUND) != 0)
                {
                    BackgroundIndex = ByteReader.ReadInt32(header, ref headerOffset);
                }
                // 各コンテンツの付加情報を取得
                BlockSizes = new ulong[blockCount];
                if (blockCount > 0)
                {
                    ByteReader.ReadArray(header, ref headerOffset, BlockSizes, (uint)blockCount);
                }
                
                // ハッシュを取得
                TextureHashes = new ulong[textureCount];
                ByteReader.ReadArray(header, ref headerOffset, TextureHashes, (uint)textureCount);
                
                // サイズを取得
                TextureSizes = new ulong[textureCount];
                ByteReader.ReadArray(header, ref headerOffset, TextureSizes, (uint)textureCount);
                
                // ハッシュも取得
                AudioHash = new byte[64];
                ByteReader.ReadBytes(header, ref headerOffset, AudioHash, 64);
                
                // The payload follows the header directly in the file and gets the same capacity
                // and uint limits.
                if (payloadLength < 0 || payloadLength > accessor.Capacity - offset || payloadLength > uint.MaxValue)
                    throw new InvalidDataException("Invalid payload length");
                Payload = new byte[payloadLength];
                ReadBytes(accessor, Payload, (uint)payloadLength, ref offset);
                Payload = ArchiveCipher.Decode(Payload);
                
                dataOffset = (uint)offset;
                
                // Steps over the blocks without reading them; the getters reach them later through
                // dataOffset.
                for (int i = 0; i < blockCount; i++)
                {
                    offset += (long)BlockSizes[i];
                }
                Textures = new SoundLoader[textureCount];
                var streamData = new List<byte[]>();
                for (int i = 0; i < textureCount; i++)
                {
                    ulong size = TextureSizes[i];
                    // The checked conversion and addition throw OverflowException instead of
                    // wrapping when a size is too large.
                    Textures[i] = SoundLoader.Load(MappedFile, offset, checked((long)size), forceAlloc : true);
                    streamData.Add(Textures[i].Data);
                    // ループ内で移動
                    offset = checked(offset + (long)size);
                }
                // ハッシュのチェック
                if (!HashHelpers.HashEquals(HashHelpers.ComputeHash(streamData), AudioHash))
                {
                    // ﾃﾞｰﾀ不一致
                    throw new ArgumentException("!HashHelpers.HashEquals(audioHash, audioDataHash)");
                }
            }
        }
        catch
        {
            // Dispose checks each field for null, so it can run here before everything was
            // assigned.
            Dispose();
            throw;
        }
    }
    
    // 得意情報を持っているかどうか
    public bool HasContent(AssetKind kind)
    {
        return (Contents & kind) != 0;
    }
    
    // 閉じる
    public void ReleaseResources()
    {
        // Same release steps as Dispose; both set the fields to null, so a second call does
        // nothing more.
        if(Textures != null)
            for (int i = 0; i < Textures.Length; ++i)
                Textures[i]?.Release();
        
        Textures = null;
            
        if ((MappedFile) != null)
        {
            MappedFile.Dispose();
            MappedFile = null;
            Debug.Log(" (");
        }
    }
    
    public Texture2D CompressTexture(AssetKind kind)
    {
        // フラグを持っていない場合は、ファイル読む必要ない
        if ((Contents & kind) != kind)
            return null;
        
        // データ部分の開始地点から付加情報分移動しながら該当箇所を探す
        ulong position = dataOffset;
        ulong length = 0;
        int targetIndex = 1;
        if ((kind & (AssetKind)6) != 0)
        {
            targetIndex = AlbumArtIndex;
        }
        else if ((kind & AssetKind.BACKGROUND) != 0)
        {
            targetIndex = BackgroundIndex;
        }
        
        for (int i = 0; i < blockCount; ++i)
        {
            length = BlockSizes[i];
            if (i == targetIndex)
            {
                // ここでストップ。あとは必要な箇所を取り出すのみ。
                break;
            }
            position += length;
        }
        
        // Same block lookup and inflate path as GetTexture.
        using (MemoryMappedViewStream viewStream = MappedFile.CreateViewStream((long)position, (long)length, MemoryMappedFileAccess.Read))
        {
            using (MemoryStream output = new MemoryStream())
            {
                using (DeflateStream deflate = new DeflateStream(viewStream, CompressionMode.Decompress))
                {
                    deflate.CopyTo(output);
                }
                return GlobalVariables.DecodeTexture(output.ToArray(), false);
            }
        }
    }

    public void Dispose()
    {
        // Releases each stream, then the mapping; the null checks let it run on a partly built
        // archive or more than once.
        if(Textures != null)
            for (int i = 0; i < Textures.Length; ++i)
                Textures[i]?.Release();
        
        Textures = null;
            
        if ((MappedFile) != null)
        {
            MappedFile.Dispose();
            MappedFile = null;
            Debug.Log("Disposed of memorymapped file");
        }
    }

    /// <summary>
    /// Writes the decoded block into the caller's pixel array instead of returning a texture, and
    /// returns without writing when any bit of kind is missing from Contents.
    /// </summary>
    public void GetTexture(AssetKind kind, NativeArray<Color32> pixels, int width = -1, int height = -1)
    {
        if ((Contents & kind) != kind)
            return;

        // データ部分の開始地点から画像データ分移動しながら該当箇所を探す
        ulong position = dataOffset;
        ulong length = 0;
        int targetIndex = 0;
        if ((kind & AssetKind.ALBUM_ART) != 0)
        {
            targetIndex = AlbumArtIndex;
        }
        else if ((kind & AssetKind.BACKGROUND) != 0)
        {
            targetIndex = BackgroundIndex;
        }
        
        for (int i = 0; i < blockCount; ++i)
        {
            length = BlockSizes[i];
            if (i == targetIndex)
            {
                // ここでストップ。あとは必要な箇所を取り出すのみ。
                break;
            }
            position += length;
        }
        
        using (MemoryMappedViewStream viewStream = MappedFile.CreateViewStream((long)position, (long)length, MemoryMappedFileAccess.Read))
        {
            MemoryStream output = new MemoryStream();
            using (DeflateStream deflate = new DeflateStream(viewStream, CompressionMode.Decompress))
            {
                deflate.CopyTo(output);
            }
            // The inflated bytes are decoded, resized with the given width and height, and copied
            // into pixels; the image is disposed afterwards.
            using (SLImage image = new SLImage(output.ToArray()))
            {
                image.Resize(width, height);
                image.CopyTo(pixels);
            }
        }
    }
}
