/*
 * Reads dongle records through one shared reader and prints their DongleData properties by
 * reflection. "-r index name" writes a single property value of one dongle, or -1 for a bad index;
 * no arguments starts a refresh loop, and any other arguments print nothing.
 */
using LibDongle64;
using System;
using System.Linq;
using System.Reflection;

namespace DongleChecker
{
    class Program
    {
        static DongleReader dongleReader = new DongleReader();
        static void Main(string[] args)
        {
            if (args.Length == 3 && args[0] == "-r" && int.TryParse(args[1], out var index))
            {
                var name = args[2];
                if (name != null && name != "")
                {
                    // Materialised once so the bounds check and the lookup use the same snapshot.
                    var dongles = dongleReader.ReadDongles().ToArray();
                    if (dongles.Length == 0 || index < 0 || index >= dongles.Length)
                    {
                        Console.Write(-1);
                        return;
                    }
                    // An unmatched property name gives null, so nothing is written.
                    Console.Write(typeof(DongleData).GetProperties().SingleOrDefault(x => x.Name == name)?.GetValue(dongles[index]));
                }
            }
            else if (args.Length == 0)
            {
                while (true)
                {
                    // Read again on each pass so every refresh shows the current list.
                    var dongles = dongleReader.ReadDongles();

                    Console.Clear();
                    foreach (var d in dongles)
                    {
                        foreach (var p in typeof(DongleData).GetProperties())
                            Console.WriteLine("{0}\t{1}", p.Name, p.GetValue(d));
                        Console.WriteLine();
                    }

                    Console.WriteLine("Press any key to refresh...");
                    Console.ReadKey();
                }
            }
        }
    }
}
