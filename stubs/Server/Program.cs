// Stand-in for the motion-data server: the command line around MotionServer.
using System;
using System.Text;
using System.Threading;

namespace Server
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            Console.OutputEncoding = new UTF8Encoding(false);
            int port = -1, interval = 100;
            string recording = null;
            bool raw = false;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[++i]); break;
                    case "--recording": recording = args[++i]; break;
                    case "--interval": interval = int.Parse(args[++i]); break;
                    case "--raw": raw = true; break;
                }
            }
            if (port < 0 || recording == null)
            {
                Console.Error.WriteLine("usage: Server.exe --port N --recording FILE [--interval MS] [--raw]");
                return 2;
            }

            var server = new MotionServer(port, recording, interval, raw, Console.Out);
            server.Start();
            Console.WriteLine($"listening on 127.0.0.1:{server.Port}{(raw ? " (raw frames)" : "")}");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
