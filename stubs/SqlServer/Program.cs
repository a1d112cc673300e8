// Stand-in for SQL Server: a TDS listener on 127.0.0.1 that hands every request on to PostgreSQL.
// Usage: SqlServer [port (1433)] [PostgreSQL host[:port] (127.0.0.1:5432)]
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn;

public static class Program
{
    public static async Task Main(string[] args)
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        int port = args.Length > 0 ? int.Parse(args[0]) : 1433;
        string[] pg = (args.Length > 1 ? args[1] : "127.0.0.1:5432").Split(':');
        string pgHost = pg[0];
        int pgPort = pg.Length > 1 ? int.Parse(pg[1]) : 5432;

        // Listens only on the loopback address, where SQL Server listens on the addresses set in
        // its own configuration.
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"SQL Server stand-in on 127.0.0.1:{port}, handing on to PostgreSQL at {pgHost}:{pgPort}");
        int spid = 50;
        while (true)
        {
            TcpClient client = await listener.AcceptTcpClientAsync();
            var session = new TdsSession(client, pgHost, pgPort, Interlocked.Increment(ref spid));
            _ = Task.Run(session.RunAsync);
        }
    }
}
