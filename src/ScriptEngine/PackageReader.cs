/*
 * Reads a script container from a stream in order. CheckHeader must be called first, because it
 * consumes the header. Each Take then reads the next entry from the reader's current position.
 * Short or cut reads come back as false rather than as an exception.
 */
using System.IO;
using System.Text;

namespace ScriptEngine
{
    /// <summary>
    /// Reads a script container: ASCII "SPKG", int32 LE version 1, then entries to the end of the
    /// stream, each int32 LE label byte length, UTF-8 label, int32 LE content byte length, UTF-8
    /// content.
    /// </summary>
    public class PackageReader
    {
        public const string MAGIC = "SPKG";
        public const int VERSION = 1;

        private BinaryReader _Reader;

        public PackageReader(Stream stream)
        {
            _Reader = new BinaryReader(stream, Encoding.UTF8);
        }

        /// <summary>
        /// 先頭の印と版を読む。合っていればtrue。
        /// </summary>
        public bool CheckHeader()
        {
            try
            {
                // ReadBytes returns fewer bytes at the end of the stream instead of throwing,
                // hence the length check.
                byte[] magic = _Reader.ReadBytes(4);
                if (magic.Length != 4 || Encoding.ASCII.GetString(magic) != MAGIC)
                {
                    return false;
                }
                // ReadInt32 reads little-endian, as the format requires.
                return _Reader.ReadInt32() == VERSION;
            }
            catch (EndOfStreamException)
            {
                return false;
            }
        }

        /// <summary>
        /// 次の項目を読む。終わりならfalse。
        /// </summary>
        public bool Take(out string label, out string content)
        {
            label = null;
            content = null;
            try
            {
                label = ReadString();
                if (label == null)
                {
                    return false;
                }
                content = ReadString();
                // A label with no complete content after it counts as no entry.
                return content != null;
            }
            catch (EndOfStreamException)
            {
                label = null;
                content = null;
                return false;
            }
        }

        private string ReadString()
        {
            byte[] lengthBytes = _Reader.ReadBytes(4);
            if (lengthBytes.Length < 4)
            {
                return null;
            }
            // Little-endian: bytes 05 00 00 00 give 5, and 00 01 00 00 give 256.
            int length = lengthBytes[0] | (lengthBytes[1] << 8) | (lengthBytes[2] << 16) | (lengthBytes[3] << 24);
            byte[] bytes = _Reader.ReadBytes(length);
            // A stream cut inside the string gives null, which makes Take return false.
            if (bytes.Length < length)
            {
                return null;
            }
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
