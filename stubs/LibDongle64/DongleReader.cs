// Stand-in for the dongle reader library and the dongle device, which can't be had here.
// The attached dongles are read from dongles.json in the current folder: an array of objects with
// DongleData's properties. No file means no dongle attached.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace LibDongle64
{
    public class DongleData
    {
        public int Serial { get; set; }
        public string Product { get; set; }
        public string Version { get; set; }
    }

    public class DongleReader
    {
        private const string DonglesFile = "dongles.json";

        public IEnumerable<DongleData> ReadDongles()
        {
            if (!File.Exists(DonglesFile))
                return new DongleData[0];
            return JsonConvert.DeserializeObject<List<DongleData>>(File.ReadAllText(DonglesFile));
        }
    }
}
