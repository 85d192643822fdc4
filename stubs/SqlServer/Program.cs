// Stand-in for SQL Server, which can't be had here. It speaks as much TDS 7.4 as the program's
// client uses, on loopback only, and runs the statements it receives with SQLite against the data
// of a plain SQL script.
//   usage: SqlServerStandIn [port] [data script]   (port 1433 and server.sql unless given)
using System.Net;
using System.Net.Sockets;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 1433;
            string script = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "server.sql");

            SqlEngine engine = new SqlEngine(File.ReadAllText(script));
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:{0} with {1}", port, Path.GetFileName(script));

            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Task.Run(() => new TdsSession(client, engine).Run());
            }
        }
    }
}
