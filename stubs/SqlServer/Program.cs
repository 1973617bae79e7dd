// Stand-in for Microsoft SQL Server: a TDS server on 127.0.0.1 speaking the part of TDS 7.4 that Mono's
// System.Data.SqlClient uses (PRELOGIN without encryption or MARS, LOGIN7, SQL batches, RPC sp_executesql),
// running each statement on PostgreSQL through Npgsql after rewriting the T-SQL the program writes
// (see TSql.cs). Any login is accepted.
//   dotnet SqlServer.dll --port 14330 --pg "Host=127.0.0.1;Port=54329;Username=postgres;Database=smartticket"
//                        --schema SmartTicket.sql [--data demo.sql ...]
// The schema dbo is created anew from the T-SQL script at each start; --data then runs each data script.
using System.Net;
using System.Net.Sockets;
using Npgsql;

namespace SqlServerStandIn;

static class Program
{
    static int Main(string[] args)
    {
        int port = 14330;
        string pg = "";
        string schema = null;
        var data = new List<string>();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--port": port = int.Parse(args[i + 1]); break;
                case "--pg": pg = args[i + 1]; break;
                case "--schema": schema = args[i + 1]; break;
                case "--data": data.Add(args[i + 1]); break;
            }
        }
        string connectionString = new NpgsqlConnectionStringBuilder(pg) { SearchPath = "dbo,public,pg_catalog" }.ConnectionString;
        using (var cnn = new NpgsqlConnection(pg))
        {
            cnn.Open();
            Run(cnn, TSql.Setup);
            TSql.Learn(File.ReadAllText(schema));
            Run(cnn, "SET search_path = dbo,public,pg_catalog;" + TSql.RewriteScript(File.ReadAllText(schema)));
            foreach (string file in data)
                Run(cnn, "SET search_path = dbo,public,pg_catalog;" + TSql.RewriteScript(File.ReadAllText(file)));
        }

        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}");
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            var thread = new Thread(() => new TdsSession(client, connectionString).Run()) { IsBackground = true };
            thread.Start();
        }
    }

    static void Run(NpgsqlConnection cnn, string sql)
    {
        using var cmd = new NpgsqlCommand(sql, cnn);
        cmd.ExecuteNonQuery();
    }
}
