// Stand-in for the game's server: starts the HTTP listener (and the socket listener) on
// 127.0.0.1. Usage: GameServer --port 8080 [--socket-port 8081] [--state state.json]
using System;
using System.Threading;

namespace GameServer {
    /// <summary>
    /// Reads flag-value pairs, starts the HTTP server and, given a socket port, the socket server,
    /// then blocks.
    /// </summary>
    public static class Program {
        public static void Main(string[] args) {
            int port = 8080, socketPort = 0;
            string stateFile = "state.json";
            for (int i = 0; i + 1 < args.Length; i += 2) {
                switch (args[i]) {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--socket-port": socketPort = int.Parse(args[i + 1]); break;
                    case "--state": stateFile = args[i + 1]; break;
                }
            }
            new Server(port, stateFile).Start();
            if (socketPort > 0) {
                new SocketServer(socketPort).Start();
                Server.SocketPort = socketPort;
            }
            Console.WriteLine("game server on 127.0.0.1:" + port + (socketPort > 0 ? ", socket on " + socketPort : ""));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
