// Stand-in for SQL Server: one client connection, spoken in TDS 7.4 (PRELOGIN without encryption,
// LOGIN7, SQL batches and RPC sp_executesql).
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
    public class TdsSession
    {
        private const byte PreLogin = 0x12, Login7 = 0x10, SqlBatch = 0x01, Rpc = 0x03, Attention = 0x06, TabularResult = 0x04;
        private const string ServerName = "SQLSTANDIN";

        private readonly TcpClient _client;
        private readonly NetworkStream _stream;
        private readonly SqlEngine _engine;
        private int _packetSize = 4096;
        private string _database;

        public TdsSession(TcpClient client, SqlEngine engine)
        {
            _client = client;
            _stream = client.GetStream();
            _engine = engine;
        }

        public void Run()
        {
            try
            {
                byte type;
                byte[] message;
                while (ReadMessage(out type, out message))
                {
                    if (type == PreLogin)
                    {
                        Send(PreLoginResponse());
                    }
                    else if (type == Login7)
                    {
                        if (!Login(message))
                        {
                            break;
                        }
                    }
                    else if (type == SqlBatch)
                    {
                        string sql = Encoding.Unicode.GetString(message, HeadersLength(message), message.Length - HeadersLength(message));
                        Send(Results(_engine.Execute(_database, sql, new Dictionary<string, object>()), 0xFD));
                    }
                    else if (type == Rpc)
                    {
                        Send(RpcResponse(message));
                    }
                    else if (type == Attention)
                    {
                        // Each request is answered before the next message is read, so an
                        // attention cancels nothing and only gets its acknowledging DONE.
                        Send(Token.Done(0xFD, 0x20, 0, 0));
                    }
                    else
                    {
                        // Any other message type, a transaction manager request among them, closes
                        // the connection, where SQL Server would answer it.
                        break;
                    }
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                _client.Close();
            }
        }

        #region Messages

        private bool ReadMessage(out byte type, out byte[] message)
        {
            type = 0;
            message = null;
            MemoryStream data = new MemoryStream();
            byte[] header = new byte[8];
            byte status;
            do
            {
                if (!ReadExactly(header))
                {
                    return false;
                }
                type = header[0];
                status = header[1];
                byte[] payload = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadExactly(payload))
                {
                    return false;
                }
                data.Write(payload, 0, payload.Length);
            }
            while ((status & 0x01) == 0);
            message = data.ToArray();
            return true;
        }

        private bool ReadExactly(byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = _stream.Read(buffer, read, buffer.Length - read);
                if (n == 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }

        /// <summary>
        /// Sends a tabular result split into packets no larger than the negotiated packet size.
        /// </summary>
        private void Send(byte[] data)
        {
            int chunk = _packetSize - 8;
            int offset = 0;
            byte packetId = 1;
            do
            {
                int length = Math.Min(chunk, data.Length - offset);
                bool last = offset + length >= data.Length;
                byte[] packet = new byte[length + 8];
                packet[0] = TabularResult;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((length + 8) >> 8);
                packet[3] = (byte)(length + 8);
                // The SPID bytes of the header stay zero, where SQL Server fills in the session
                // id.
                packet[6] = packetId++;
                Buffer.BlockCopy(data, offset, packet, 8, length);
                _stream.Write(packet, 0, packet.Length);
                offset += length;
            }
            while (offset < data.Length);
        }

        /// <summary>
        /// Length of the ALL_HEADERS block that starts batches and RPC requests.
        /// </summary>
        private static int HeadersLength(byte[] message)
        {
            return BitConverter.ToInt32(message, 0);
        }

        #endregion Messages

        #region Login

        /// <summary>
        /// PRELOGIN answer: version, encryption not supported, instance accepted, no MARS.
        /// </summary>
        private static byte[] PreLoginResponse()
        {
            byte[][] options =
            {
                new byte[] { 13, 0, 0x10, 0x2E, 0, 0 },
                new byte[] { 0x02 },
                new byte[] { 0x00 },
                new byte[] { 0, 0, 0, 0 },
                new byte[] { 0x00 }
            };
            MemoryStream result = new MemoryStream();
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                result.Write(new[] { (byte)i, (byte)(offset >> 8), (byte)offset, (byte)(options[i].Length >> 8), (byte)options[i].Length });
                offset += options[i].Length;
            }
            result.WriteByte(0xFF);
            foreach (byte[] option in options)
            {
                result.Write(option);
            }
            return result.ToArray();
        }

        private bool Login(byte[] login)
        {
            int requestedPacketSize = BitConverter.ToInt32(login, 8);
            bool integratedSecurity = (login[25] & 0x80) != 0;
            string user = LoginString(login, 40);
            string password = Encoding.Unicode.GetString(LoginBytes(login, 44).Select(Unscramble).ToArray());
            // Of the LOGIN7 fields only the packet size, integrated flag, user, password and
            // database are read; language, application name and the other options are ignored.
            string database = LoginString(login, 68);
            if (string.IsNullOrEmpty(database))
            {
                database = "master";
            }

            // Integrated authentication is always refused here, while SQL Server can accept
            // Windows logins.
            if (integratedSecurity)
            {
                return LoginFailed(18452, "Login failed. The login is from an untrusted domain and cannot be used with Integrated authentication.");
            }
            if (!_engine.CheckLogin(user, password))
            {
                return LoginFailed(18456, string.Format("Login failed for user '{0}'.", user));
            }
            string state = _engine.DatabaseState(database);
            if (state == null)
            {
                return LoginFailed(4060, string.Format("Cannot open database \"{0}\" requested by the login. The login failed.", database));
            }
            if (state != "ONLINE")
            {
                return LoginFailed(942, string.Format("Database '{0}' cannot be opened because it is {1}.", database, state.ToLowerInvariant()));
            }

            _database = database;
            _packetSize = requestedPacketSize > 0 ? Math.Min(requestedPacketSize, 32767) : 4096;
            MemoryStream response = new MemoryStream();
            response.Write(Token.EnvChange(1, database, "master"));
            response.Write(Token.EnvChangeCollation());
            response.Write(Token.LoginAck());
            response.Write(Token.EnvChange(4, _packetSize.ToString(), "4096"));
            response.Write(Token.Done(0xFD, 0, 0, 0));
            Send(response.ToArray());
            return true;
        }

        private bool LoginFailed(int number, string message)
        {
            MemoryStream response = new MemoryStream();
            response.Write(Token.Error(number, 14, message, ServerName));
            response.Write(Token.Done(0xFD, 0x02, 0, 0));
            Send(response.ToArray());
            return false;
        }

        private static byte[] LoginBytes(byte[] login, int position)
        {
            int offset = BitConverter.ToUInt16(login, position);
            int length = BitConverter.ToUInt16(login, position + 2) * 2;
            return login.Skip(offset).Take(length).ToArray();
        }

        private static string LoginString(byte[] login, int position)
        {
            return Encoding.Unicode.GetString(LoginBytes(login, position));
        }

        /// <summary>
        /// Undoes the password scrambling of LOGIN7: XOR with 0xA5, then swap the two nibbles.
        /// </summary>
        private static byte Unscramble(byte value)
        {
            value ^= 0xA5;
            return (byte)((value << 4) | (value >> 4));
        }

        #endregion Login

        #region Requests

        /// <summary>
        /// RPC sp_executesql: the statement, its parameter declaration, then the parameters.
        /// </summary>
        private byte[] RpcResponse(byte[] message)
        {
            TdsReader reader = new TdsReader(message, HeadersLength(message));
            int nameLength = reader.UInt16();
            string procedure = nameLength == 0xFFFF ? (reader.UInt16() == 10 ? "sp_executesql" : "?") : reader.Chars(nameLength);
            // The option flags are read and ignored.
            reader.UInt16();

            List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
            while (!reader.AtEnd)
            {
                string name = reader.Chars(reader.Byte());
                // The status byte is ignored, so output parameters are never sent back, whereas
                // SQL Server returns them as RETURNVALUE tokens.
                reader.Byte();
                parameters.Add(new KeyValuePair<string, object>(name, reader.Value()));
            }

            SqlResult result;
            // Only sp_executesql is served; any other procedure fails with 2812, where SQL Server
            // would run it if it exists.
            if (!procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || parameters.Count == 0)
            {
                result = SqlResult.Failure(2812, string.Format("Could not find stored procedure '{0}'.", procedure));
            }
            else
            {
                // The declaration string is not read, so values reach SQLite by name without the
                // checks SQL Server makes against the declaration.
                Dictionary<string, object> values = parameters.Skip(2).ToDictionary(p => p.Key, p => p.Value);
                result = _engine.Execute(_database, (string)parameters[0].Value, values);
            }
            return Results(result, 0xFE);
        }

        /// <summary>
        /// COLMETADATA, one ROW per row and DONE (or DONEPROC), or ERROR and DONE with its error bit.
        /// </summary>
        private static byte[] Results(SqlResult result, byte doneToken)
        {
            MemoryStream response = new MemoryStream();
            if (result.Errors.Count > 0)
            {
                foreach (KeyValuePair<int, string> error in result.Errors)
                {
                    response.Write(Token.Error(error.Key, 16, error.Value, ServerName));
                }
                response.Write(Token.Done(doneToken, 0x02, 0, 0));
            }
            else if (result.Columns == null)
            {
                response.Write(Token.Done(doneToken, 0, 0, 0));
            }
            else
            {
                response.Write(Token.ColumnMetadata(result.Columns, result.Types));
                foreach (object[] row in result.Rows)
                {
                    response.Write(Token.Row(row, result.Types));
                }
                response.Write(Token.Done(doneToken, 0x10, 0xC1, result.Rows.Count));
            }
            return response.ToArray();
        }

        #endregion Requests
    }
}
