// Stand-in for SQL Server: the TDS tokens of its answers.
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>
    /// Column types the stand-in sends: bigint (INTN 8), float (FLTN 8) and nvarchar(4000).
    /// </summary>
    public enum ColumnType
    {
        BigInt,
        Float,
        NVarChar
    }

    public static class Token
    {
        // Latin1_General_CI_AS
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        public static byte[] Done(byte token, ushort status, ushort command, long rowCount)
        {
            return Build(w =>
            {
                w.Write(token);
                w.Write(status);
                w.Write(command);
                w.Write(rowCount);
            });
        }

        public static byte[] EnvChange(byte type, string newValue, string oldValue)
        {
            return WithLength(0xE3, w =>
            {
                w.Write(type);
                BVarChar(w, newValue);
                BVarChar(w, oldValue);
            });
        }

        public static byte[] EnvChangeCollation()
        {
            return WithLength(0xE3, w =>
            {
                w.Write((byte)7);
                w.Write((byte)Collation.Length);
                w.Write(Collation);
                w.Write((byte)0);
            });
        }

        /// <summary>
        /// LOGINACK for TDS 7.4 from server version 13.0.
        /// </summary>
        public static byte[] LoginAck()
        {
            // The program name and version bytes are fixed here, whereas SQL Server reports its
            // own build in LOGINACK.
            return WithLength(0xAD, w =>
            {
                w.Write((byte)1);
                w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                BVarChar(w, "Microsoft SQL Server");
                w.Write(new byte[] { 13, 0, 0x10, 0x2E });
            });
        }

        /// <summary>
        /// State and line number are always written as 1 and the procedure name as empty, unlike
        /// SQL Server, which varies state and line number from error to error.
        /// </summary>
        public static byte[] Error(int number, byte severity, string message, string serverName)
        {
            return WithLength(0xAA, w =>
            {
                w.Write(number);
                w.Write((byte)1);
                w.Write(severity);
                w.Write((ushort)message.Length);
                w.Write(Encoding.Unicode.GetBytes(message));
                BVarChar(w, serverName);
                BVarChar(w, string.Empty);
                w.Write(1);
            });
        }

        /// <summary>
        /// Every column is flagged nullable and every nvarchar column is declared 4000 characters
        /// long, unlike SQL Server, which reports each column's own nullability and declared
        /// length.
        /// </summary>
        public static byte[] ColumnMetadata(IList<string> columns, IList<ColumnType> types)
        {
            return Build(w =>
            {
                w.Write((byte)0x81);
                w.Write((ushort)columns.Count);
                for (int i = 0; i < columns.Count; i++)
                {
                    w.Write(0u);
                    w.Write((ushort)0x0001);
                    if (types[i] == ColumnType.BigInt)
                    {
                        w.Write(new byte[] { 0x26, 8 });
                    }
                    else if (types[i] == ColumnType.Float)
                    {
                        w.Write(new byte[] { 0x6D, 8 });
                    }
                    else
                    {
                        w.Write((byte)0xE7);
                        w.Write((ushort)8000);
                        w.Write(Collation);
                    }
                    BVarChar(w, columns[i]);
                }
            });
        }

        public static byte[] Row(object[] values, IList<ColumnType> types)
        {
            return Build(w =>
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < values.Length; i++)
                {
                    object value = values[i];
                    if (types[i] == ColumnType.NVarChar)
                    {
                        if (value == null)
                        {
                            w.Write((ushort)0xFFFF);
                        }
                        else
                        {
                            byte[] text = Encoding.Unicode.GetBytes(SqlEngine.ToText(value));
                            w.Write((ushort)text.Length);
                            w.Write(text);
                        }
                    }
                    else if (value == null)
                    {
                        w.Write((byte)0);
                    }
                    else
                    {
                        w.Write((byte)8);
                        if (types[i] == ColumnType.BigInt)
                        {
                            w.Write(Convert.ToInt64(value));
                        }
                        else
                        {
                            w.Write(Convert.ToDouble(value));
                        }
                    }
                }
            });
        }

        private static void BVarChar(BinaryWriter w, string value)
        {
            w.Write((byte)value.Length);
            w.Write(Encoding.Unicode.GetBytes(value));
        }

        private static byte[] Build(Action<BinaryWriter> write)
        {
            MemoryStream stream = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                write(writer);
            }
            return stream.ToArray();
        }

        private static byte[] WithLength(byte token, Action<BinaryWriter> write)
        {
            byte[] body = Build(write);
            return Build(w =>
            {
                w.Write(token);
                w.Write((ushort)body.Length);
                w.Write(body);
            });
        }
    }
}
