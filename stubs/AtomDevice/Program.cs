/*
 * Command line of the stand-in Atom device (a stand-in for the Atom field recorder):
 *   dotnet run --project stubs/AtomDevice -- [--count N] [--address 127.0.0.2] [--serial 100001]
 *       [--data FOLDER] [--tcp-port 5510] [--udp-port 5501] [--reset-port 5503]
 *       [--broadcast 127.0.0.255] [--components 1|3]
 * Runs until Ctrl+C.
 */
using System;
using System.Globalization;
using System.Threading;

namespace AtomDevice
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            AtomDeviceOptions options = new AtomDeviceOptions { Log = Console.WriteLine };
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string value = args[i + 1];
                switch (args[i])
                {
                    case "--count": options.Count = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "--address": options.FirstAddress = value; break;
                    case "--serial": options.FirstSerial = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "--data": options.DataFolder = value; break;
                    case "--tcp-port": options.PcTcpPort = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "--udp-port": options.DiscoveryPort = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "--reset-port": options.WifiResetPort = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "--broadcast": options.BroadcastAddress = value; break;
                    case "--components": options.Components = int.Parse(value, CultureInfo.InvariantCulture); break;
                    default:
                        Console.Error.WriteLine("unknown option " + args[i]);
                        return 2;
                }
            }

            using (ManualResetEvent stop = new ManualResetEvent(false))
            using (new AtomDeviceSimulator(options).Start())
            {
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                Console.WriteLine("Atom stand-in running; Ctrl+C stops it.");
                stop.WaitOne();
            }
            return 0;
        }
    }
}
