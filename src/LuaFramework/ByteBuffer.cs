using System.IO;
using System.Text;

namespace LuaFramework {
    /// <summary>
    /// Byte buffer for socket messages (little-endian). Writes go to the end, reads come from
    /// the read position.
    /// </summary>
    public class ByteBuffer {
        MemoryStream stream;
        BinaryWriter writer;
        BinaryReader reader;

        public ByteBuffer() {
            stream = new MemoryStream();
            writer = new BinaryWriter(stream);
            reader = new BinaryReader(stream);
        }

        public ByteBuffer(byte[] data) : this() {
            stream.Write(data, 0, data.Length);
            stream.Position = 0;
        }

        public void WriteInt(int v) {
            Append(w => w.Write(v));
        }

        // int32 byte count, then UTF-8 bytes
        public void WriteString(string v) {
            byte[] bytes = Encoding.UTF8.GetBytes(v ?? string.Empty);
            Append(w => { w.Write(bytes.Length); w.Write(bytes); });
        }

        public void WriteBytes(byte[] v) {
            Append(w => w.Write(v));
        }

        public int ReadInt() {
            return reader.ReadInt32();
        }

        public string ReadString() {
            int len = reader.ReadInt32();
            return Encoding.UTF8.GetString(reader.ReadBytes(len));
        }

        /// <summary>
        /// Reads every byte not read yet.
        /// </summary>
        public byte[] ReadRemaining() {
            return reader.ReadBytes((int)(stream.Length - stream.Position));
        }

        /// <summary>
        /// Every byte in the buffer, whatever has been read.
        /// </summary>
        public byte[] ToBytes() {
            writer.Flush();
            return stream.ToArray();
        }

        public void Close() {
            writer.Close();
            reader.Close();
            stream.Close();
        }

        // Writes at the end and keeps the read position.
        void Append(System.Action<BinaryWriter> write) {
            long pos = stream.Position;
            stream.Position = stream.Length;
            write(writer);
            writer.Flush();
            stream.Position = pos;
        }
    }
}
