// 替代 SQL Server 的桩(stand-in for Microsoft SQL Server)的入口:
// dotnet run --project stubs/SqlServer -- <port> <file.sql|file.dll>...
using System;
using System.Linq;
using System.Threading;

namespace SqlServerStandIn
{
    public class Program
    {
        public static void Main(string[] args)
        {
            TdsServer server = new TdsServer(args.Skip(1).ToArray());
            server.Start(int.Parse(args[0]));
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1," + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
