// Stands in for the DRARAVAN document server's host process: DraravanServer.exe [port] [dataFolder], serves until killed.
using System;
using System.Configuration;
using System.IO;
using System.Threading;

namespace DraravanServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            var settings = ConfigurationManager.AppSettings;
            int port = int.Parse(args.Length > 0 ? args[0] : settings["port"] ?? "8085");
            string folder = args.Length > 1 ? Path.GetFullPath(args[1])
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, settings["dataFolder"] ?? "data");
            var server = new Server(folder, port);
            server.Start();
            Console.WriteLine("DRARAVAN server stand-in at " + server.Url + ", data in " + folder);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
