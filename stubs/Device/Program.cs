// Stand-in for the phone's host: starts the app's MainLauncher activity, prints the screen as
// text and takes typed commands (see Phone.Help).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DeviceStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string dataDir = "device-data";
            var prefs = new Dictionary<string, string>();
            (double, double)? gps = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--data": dataDir = args[i + 1]; break;
                    case "--pref":
                        var kv = args[i + 1].Split('=', 2);
                        prefs[kv[0]] = kv.Length > 1 ? kv[1] : "";
                        break;
                    case "--gps":
                        var ll = args[i + 1].Split(',');
                        gps = (double.Parse(ll[0], CultureInfo.InvariantCulture), double.Parse(ll[1], CultureInfo.InvariantCulture));
                        break;
                    default:
                        Console.Error.WriteLine($"unknown option {args[i]}; options: --data DIR, --pref Name=Value, --gps LAT,LON");
                        return 2;
                }
            }

            var phone = new Phone(dataDir, prefs, gps);
            phone.Start();
            Console.WriteLine(phone.Screen());
            Console.WriteLine(Phone.Help);
            string line;
            while (!phone.IsClosed && (line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                    break;
                Console.WriteLine(phone.Do(line));
            }
            return 0;
        }
    }
}
