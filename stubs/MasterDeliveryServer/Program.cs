// Stand-in for the Master Delivery service: starts the in-memory API on 127.0.0.1.
// Usage: mono MasterDeliveryServer.exe <port> <token> [places.json]
using System;
using System.IO;

namespace MasterDeliveryServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("Usage: MasterDeliveryServer.exe <port> <token> [places.json]");
                Environment.Exit(1);
            }

            var placesFile = args.Length > 2 ? args[2] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "places.json");
            using (var server = new MasterDeliveryServer(int.Parse(args[0]), args[1], placesFile))
            {
                server.Start();
                Console.WriteLine($"Master Delivery stand-in listens on http://127.0.0.1:{args[0]}/ (Ctrl+C to stop)");
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }
    }
}
