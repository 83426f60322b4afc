// Part of the stand-in for the game's servers: the command line that starts it.
using System;
using System.Globalization;
using System.Threading;

namespace WordGameServer
{
    public static class Program
    {
        public static void Main (string[] args)
        {
            int http = 5080, photon = 5055;
            double botAfter = 10;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                switch (args [i])
                {
                    case "--http": http = int.Parse (args [++i]); break;
                    case "--photon": photon = int.Parse (args [++i]); break;
                    case "--bot-after": botAfter = double.Parse (args [++i], CultureInfo.InvariantCulture); break;
                }
            }
            var server = new GameServer (http, photon, botAfter);
            server.Start ();
            Console.WriteLine ("Word game servers' stand-in: http://127.0.0.1:" + http + "/services/WordGame, Photon relay on port "
                + photon + ", bot after " + botAfter.ToString (CultureInfo.InvariantCulture) + " s");
            Thread.Sleep (Timeout.Infinite);
        }
    }
}
