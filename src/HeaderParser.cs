/*
 * Checks an 8-byte buffer for a fixed three-byte signature and a zero kind byte, then reads
 * channels, depth and flags into a Header; any other input returns a default Header whose
 * IsComplete is false.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class HeaderParser {
    public struct Header {
        public byte Kind;
        public byte Channels;
        public byte Depth;
        public byte Flags;
        /// <summary>
        /// Set only on a successful parse, so callers can tell a real header from the default.
        /// </summary>
        public bool IsComplete;
    }

    static readonly byte[] Magic = new byte[] { 80, 83, 0 };

    public static Header Parse(byte[] data) {
        // Any length other than 8, including empty input, skips straight to the default result.
        if (data.Length == 8) {
            Header header = new Header();
            int i = 0;
            byte[] signature = new byte[3];
            ByteReader.ReadBytes(data, ref i, signature, 3u);
            if (Enumerable.SequenceEqual(signature, Magic)) {
                header.Kind = ByteReader.ReadByte(data, ref i);
                // Nonzero kinds fall through and return the default Header.
                if (header.Kind == 0) {
                    header.Channels = ByteReader.ReadByte(data, ref i);
                    header.Depth = ByteReader.ReadByte(data, ref i);
                    header.Flags = ByteReader.ReadByte(data, ref i);
                    header.IsComplete = true;
                    return header;
                }
            }
        }
        return default(Header);
    }
}
