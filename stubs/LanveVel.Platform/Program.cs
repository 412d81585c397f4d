// Stands in for the cloud platform that the connector and its libraries talk to: not the real
// platform, only a small loopback server for running and testing this project.
using System;
using System.IO;
using System.Threading;

namespace LanveVel.Platform
{
    public static class Program
    {
        // LanveVel.Platform.exe --urls http://127.0.0.1:5000/ [--user email:password]... [--scripts DIR]
        public static void Main(string[] args)
        {
            string url = "http://127.0.0.1:5000/";
            var server = new PlatformServer();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string value = args[i + 1];
                switch (args[i])
                {
                    case "--urls": url = value; break;
                    case "--user":
                        int colon = value.IndexOf(':');
                        server.AddUser(value.Substring(0, colon), value.Substring(colon + 1));
                        break;
                    case "--scripts":
                        foreach (var file in Directory.GetFiles(value, "*.csx"))
                            server.AddScript(Path.GetFileNameWithoutExtension(file), File.ReadAllText(file));
                        break;
                }
            }
            server.Start(url);
            Console.WriteLine("Platform stand-in listening on " + url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
