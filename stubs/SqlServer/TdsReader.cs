// Stand-in for SQL Server: reads the parameters of an RPC request.
using System.Text;

namespace SqlServerStandIn
{
    public class TdsReader
    {
        private readonly byte[] _data;
        private int _position;

        public TdsReader(byte[] data, int position)
        {
            _data = data;
            _position = position;
        }

        public bool AtEnd
        {
            get { return _position >= _data.Length; }
        }

        public byte Byte()
        {
            return _data[_position++];
        }

        public int UInt16()
        {
            int value = BitConverter.ToUInt16(_data, _position);
            _position += 2;
            return value;
        }

        public string Chars(int count)
        {
            return Encoding.Unicode.GetString(Bytes(count * 2));
        }

        /// <summary>
        /// A parameter value with its TYPE_INFO: character types (PLP for max), INTN, BITN and FLTN.
        /// </summary>
        public object Value()
        {
            byte type = Byte();
            if (type == 0xE7 || type == 0xEF || type == 0xA7 || type == 0xAF)
            {
                int maxLength = UInt16();
                // These five bytes are the collation, which is ignored, so non-Unicode values are
                // always decoded as Latin-1, where SQL Server uses the collation's code page.
                Bytes(5);
                byte[] bytes = maxLength == 0xFFFF ? PartiallyLengthPrefixed() : ShortLengthPrefixed();
                if (bytes == null)
                {
                    return null;
                }
                return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(bytes) : Encoding.Latin1.GetString(bytes);
            }
            if (type == 0x26 || type == 0x68 || type == 0x6D)
            {
                Byte();
                int length = Byte();
                byte[] bytes = Bytes(length);
                if (length == 0)
                {
                    return null;
                }
                if (type == 0x6D)
                {
                    return length == 4 ? BitConverter.ToSingle(bytes, 0) : BitConverter.ToDouble(bytes, 0);
                }
                return length == 1 ? bytes[0] : length == 2 ? BitConverter.ToInt16(bytes, 0) : length == 4 ? BitConverter.ToInt32(bytes, 0) : BitConverter.ToInt64(bytes, 0);
            }
            // Any other parameter type, such as date, decimal or binary, throws here, where SQL
            // Server accepts it.
            throw new NotSupportedException(string.Format("Parameter type 0x{0:X2} is not supported.", type));
        }

        private byte[] Bytes(int count)
        {
            byte[] bytes = new byte[count];
            Buffer.BlockCopy(_data, _position, bytes, 0, count);
            _position += count;
            return bytes;
        }

        private byte[] ShortLengthPrefixed()
        {
            int length = UInt16();
            return length == 0xFFFF ? null : Bytes(length);
        }

        private byte[] PartiallyLengthPrefixed()
        {
            ulong total = BitConverter.ToUInt64(Bytes(8), 0);
            if (total == ulong.MaxValue)
            {
                return null;
            }
            MemoryStream value = new MemoryStream();
            int chunk;
            while ((chunk = BitConverter.ToInt32(Bytes(4), 0)) != 0)
            {
                value.Write(Bytes(chunk));
            }
            return value.ToArray();
        }
    }
}
