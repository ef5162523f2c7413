/*
 * Holds a fixed table from unsigned integer keys to one or more printer model name strings, and an
 * extension method that looks a key up from a model name. The table is built once when the class
 * is first used. Lookup scans its entries in order, so its cost grows with the number of entries.
 * Both members are static, and nothing else in the file holds state.
 */
using System.Collections.Generic;
using System.Linq;

namespace PrinoRa.Wpf.Utils
{
    /// <summary>
    /// Being static with an extension method lets callers write modelName.GetModelPid() on any
    /// string.
    /// </summary>
    public static class MetaDataUtil
    {
        /// <summary>
        /// Some keys list several names, for example 0x7030 maps to both PT-P950NW variants, so
        /// lookup by name has to search inside each list rather than index the dictionary directly.
        /// The trailing comments give each key in decimal, for example 0x7a30 is 31280. The
        /// readonly modifier only fixes the field's reference: code elsewhere can still add, remove
        /// or change entries, and such changes affect every later lookup.
        /// </summary>
        public static readonly Dictionary<uint,List<string>> ModelPidAndNameDictionary = new ()
        {
            { 0x7a30, ["Brother PT-D410"] }, //31280
            { 0x7b30, ["Brother PT-D460BT"] }, //31536
            { 0x7c30, ["Brother PT-D610BT"] }, //31792
            { 0x6930, ["Brother PT-D450"] }, //26928
            { 0x6a30, ["Brother PT-D600"] }, //27184
            { 0x6730, ["Brother PT-P700"] }, //26416
            { 0x7830, ["Brother PT-P910BT"] },//30768
            { 0x7630, ["Brother PT-P710BT"] },//30256
            { 0x6830, ["Brother PT-P750W"] },//26672
            { 0x8430, ["Brother PT-P750Wc"] },//33840
            { 0x7d30, ["Brother PT-E310BT"] },//32048
            { 0x7e30, ["Brother PT-E510"] },//32304
            { 0x7f30, ["Brother PT-E560BT"] },//32560
            { 0x7130, ["Brother PT-P900"] }, //28976
            { 0x6f30, ["Brother PT-P900W"] }, //28464
            { 0x7030, ["Brother PT-P950NW", "Brother PT-P950NWc"] }, //28720
            { 0x8230, ["Brother PT-E920BT"] },//33328
            { 0x8130, ["Brother PT-E720BT"] },//33072
            { 0x5435, ["Brother TD-2310D (203 dpi)"] }, //21557
            { 0x5535, ["Brother TD-2310D (300 dpi)"] }, //21813
            { 0x5635, ["Brother TD-2320D (203 dpi)"] }, //22069
            { 0x5735, ["Brother TD-2320D (300 dpi)"] }, //22325
            { 0x5835, ["Brother TD-2320DF (203 dpi)"] }, //22581
            { 0x5935, ["Brother TD-2320DF (300 dpi)"] }, //22837
            { 0x5A35, ["Brother TD-2320DSA (203 dpi)"] }, //23093
            { 0x6135, ["Brother TD-2320DSA (300 dpi)"] }, //24885
            { 0x6235, ["Brother TD-2350D (203 dpi)"] }, //25141
            { 0x6335, ["Brother TD-2350D (300 dpi)"] }, //25397
            { 0x6435, ["Brother TD-2350DF (203 dpi)"] }, //25653
            { 0x6535, ["Brother TD-2350DF (300 dpi)"] }, //25909
            { 0x6635, ["Brother TD-2350DSA (203 dpi)"] }, //26165
            { 0x6735, ["Brother TD-2350DSA (300 dpi)"] }, //26421
            { 0x6835, ["Brother TD-2350DFSA (203 dpi)"] }, //26677
            { 0x6935, ["Brother TD-2350DFSA (300 dpi)"] }, //26933
            { 0x3335, ["Brother TD-2020"] }, //13109
            { 0x3435, ["Brother TD-2020A"] }, //13365
            { 0x3535, ["Brother TD-2120N"] }, //13621
            { 0x3635, ["Brother TD-2130N"] }, //13877
            { 0x4435, ["Brother TD-2030A"] }, //17461
            { 0x4535, ["Brother TD-2125N"] }, //17717
            { 0x4635, ["Brother TD-2125NWB"] }, //17973
            { 0x4735, ["Brother TD-2135N"] }, //18229
            { 0x4835, ["Brother TD-2135NWB"] }, //18485
            { 0x4737, ["Brother RJ-3235B"] }, //18231
            { 0x4837, ["Brother RJ-3255WB"] }, //18487
            { 0x4937, ["Brother RJ-4235B"] }, //18743
            { 0x4A37, ["Brother RJ-4255WB"] }, //18999
            { 0x6A35, ["Brother TD-4215D"] }, //27189
            { 0x6B35, ["Brother TD-4415D"] }, //27445
            { 0x6d35, ["Brother TD-4425DN"] }, //27957
            { 0x6e35, ["Brother TD-4525DN"] }, //28213
            { 0x6f35, ["Brother TD-4455DNWB"] }, //28469
            { 0x7035, ["Brother TD-4555DNWB"] }, //28725
            { 0x7135, ["Brother TD-4425DNF"] }, //28981
            { 0x7235, ["Brother TD-4555DNWBF"] }, //29237
            { 0x4537, ["Brother RJ-3230B"] }, //17719
            { 0x4637, ["Brother RJ-3250WB"] }, //17975
            { 0x4337, ["Brother RJ-4230B"] }, //17207
            { 0x4437, ["Brother RJ-4250WB"] }, //17463
            { 0x4335, ["Brother TD-4210D"] }, //17205
            { 0x3735, ["Brother TD-4410D"] }, //14133
            { 0x3935, ["Brother TD-4510D"] }, //14645
            { 0x3835, ["Brother TD-4420DN", "Brother TD-4420DNFC"] }, //14389
            { 0x4135, ["Brother TD-4520DN"] }, //16693
            { 0x4235, ["Brother TD-4550DNWB", "Brother TD-4550DNWBFC"] }, //16949
            { 0x3244, ["Brother QL-2010"] }, //12868
            { 0x3344, ["Brother QL-2110"] }, //13124
            { 0x3444, ["Brother QL-2140NW"] }, //13380
            { 0x3544, ["Brother QL-2150NWB"] }, //13636
            { 0x3644, ["Brother QL-4110"] }, //13892
            { 0x3744, ["Brother QL-4150NWB"] }, //14148
            { 0x4b37, ["Brother RJ-2031"] }, //19255
            { 0x4c37, ["Brother RJ-2131"] }, //19511
            { 0x3637, ["Brother RJ-2030"] }, //13879
            { 0x3737, ["Brother RJ-2050"] }, //14135
            { 0x3837, ["Brother RJ-2140"] }, //14391
            { 0x3937, ["Brother RJ-2150"] }, //14647
            { 0x3834, ["Brother QL-800"] }, //14388
            { 0x3934, ["Brother QL-810W", "Brother QL-810Wc"] }, //14644
            { 0x4134, ["Brother QL-820NWB", "Brother QL-820NWBc"] }, //16692
            { 0x4334, ["Brother QL-1100", "Brother QL-1100c"] }, //17204
            { 0x4434, ["Brother QL-1110NWB", "Brother QL-1110NWBc"] }, //17460
            { 0x4534, ["Brother QL-1115NWB"] } //17716
    };

        /// <summary>
        /// Returns the key whose name list holds an exact, case-sensitive match for modelName, for
        /// example "Brother QL-810Wc" gives 0x3934 (14644). If nothing matches, or modelName is
        /// null, the result is 0. Callers cannot tell that apart from a real entry keyed 0,
        /// although the table as written has none.
        /// </summary>
        public static uint GetModelPid(this string modelName)
        {
            // FirstOrDefault walks the dictionary's key/value pairs and stops at the first match.
            // When no pair matches, it returns the default KeyValuePair, whose Key is 0. If one
            // name were ever listed under two keys, whichever entry enumerates first would win.
            return ModelPidAndNameDictionary.FirstOrDefault(x => x.Value.Contains(modelName)).Key;
        }
    }
}
