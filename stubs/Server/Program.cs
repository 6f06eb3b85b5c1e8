// Stand-in for the media server, the cloud API and the plain web hosts: the process start.
// dotnet run --project stubs/Server -- [--data DIR] [--port 8585] [--http-port 80]
//     [--https-port 443] [--remote-control-port 0] [--cert DIR]
using System;

namespace ServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var server = new Server();
            var data = Server.DefaultDataFolder;
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                var value = args[i + 1];
                switch (args[i])
                {
                    case "--data": data = value; break;
                    case "--port": server.MediaServerPort = int.Parse(value); break;
                    case "--http-port": server.HttpPort = int.Parse(value); break;
                    case "--https-port": server.HttpsPort = int.Parse(value); break;
                    case "--remote-control-port": server.RemoteControlPort = int.Parse(value); break;
                    case "--cert": server.CertificateFolder = value; break;
                    default:
                        Console.Error.WriteLine("Unknown option " + args[i]);
                        return 2;
                }
            }

            server.Start(data);
            Console.WriteLine("Server stand-in on 127.0.0.1: media server port " + server.MediaServerPort + ", http " + server.HttpPort
                + ", https " + server.HttpsPort + (server.RemoteControlPort > 0 ? ", remote control " + server.RemoteControlPort : string.Empty)
                + "; data " + data);
            server.WaitForShutdown();
            server.Stop();
            return 0;
        }
    }
}
