// Stands in for the native printer driver (printsdk): the printer and model catalogue, read from
// catalogue.txt beside this assembly, and a printer that "prints" by writing each page image and a
// record of the job into the output folder (the LBXENGINE_OUTPUT environment variable, else the
// catalogue's output= line, else LbxEngine under the temp folder).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace printsdk
{
    public class PrinterData
    {
        public string Name, Model, Port, Firmware;
        /// <summary>The password its web service takes; null where it asks for none.</summary>
        public string Password;
        public int MediaId;
        /// <summary>Paper used from the loaded roll (LBX units); the roll is the media's maximum length.</summary>
        public int Used;
        public bool Online;
        /// <summary>Whether a QL2 printer was switched from its lite mode to the editor's mode.</summary>
        public bool EditorMode;
    }

    public class PaperData
    {
        public int Id, Width, Length, MinLength, MaxLength, MinMargin, SideMargin;
        public string MmName, InchName, Type;
    }

    public class ModelData
    {
        public string Name, Series;
        public uint Id;
        public int ModelCode, MaxCopies, TransferKeys, CountryCode;
        public bool QualityPriority, Multicolor;
        public List<Size> Resolutions = new List<Size>();
        public HashSet<string> CutOptions = new HashSet<string>();
        public List<PaperData> Papers = new List<PaperData>();
    }

    public static class Catalogue
    {
        public static readonly List<PrinterData> Printers = new List<PrinterData>();
        public static readonly List<ModelData> Models = new List<ModelData>();
        /// <summary>Font name and its styles; symbol fonts are marked.</summary>
        public static readonly List<(string Name, string[] Styles, bool Symbol)> Fonts = new List<(string, string[], bool)>();
        /// <summary>Counts of the drawing parts by kind and category ("frame:0", "clipart:Animals", "symbol:Symbols").</summary>
        public static readonly Dictionary<string, int> Parts = new Dictionary<string, int>();
        /// <summary>Printers registered by the caller besides the catalogue's.</summary>
        public static readonly List<PrinterData> Registered = new List<PrinterData>();
        static string output;

        static Catalogue()
        {
            foreach (var line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "catalogue.txt")))
            {
                if (line.StartsWith("#") || line.Trim() == "") continue;
                if (line.StartsWith("output=")) { output = line.Substring(7).Trim(); continue; }
                var f = line.Split('|');
                int I(int i) => (int)Math.Round(double.Parse(f[i], CultureInfo.InvariantCulture) * 720 / 25.4);
                switch (f[0])
                {
                    case "parts": Parts[f[1] + ":" + f[2]] = int.Parse(f[3]); break;
                    case "font": Fonts.Add((f[1], f[2].Split(','), f.Length > 3 && f[3] == "symbol")); break;
                    case "printer": Printers.Add(new PrinterData { Name = f[1], Model = f[2], Port = f[3], MediaId = int.Parse(f[4]), Online = f[5] == "online", Firmware = f[6], Password = f.Length > 7 ? f[7] : null }); break;
                    case "model":
                        Models.Add(new ModelData
                        {
                            Name = f[1], Id = Convert.ToUInt32(f[2], 16), Series = f[3], ModelCode = int.Parse(f[4]), MaxCopies = int.Parse(f[5]),
                            Resolutions = f[6].Split(',').Select(r => r.Split('x')).Select(r => new Size(int.Parse(r[0]), int.Parse(r[1]))).ToList(),
                            CutOptions = f[7].Split(',').ToHashSet(), QualityPriority = f[8] == "1", Multicolor = f[9] == "1", TransferKeys = int.Parse(f[10]), CountryCode = int.Parse(f[11]),
                        });
                        break;
                    case "paper":
                        FindModel(f[1]).Papers.Add(new PaperData
                        {
                            Id = int.Parse(f[2]), MmName = f[3], InchName = f[4], Type = f[5], Width = I(6), Length = I(7),
                            MinLength = I(8), MaxLength = I(9), MinMargin = I(10), SideMargin = I(11),
                        });
                        break;
                }
            }
        }

        public static string OutputFolder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("LBXENGINE_OUTPUT");
                if (string.IsNullOrEmpty(folder)) folder = string.IsNullOrEmpty(output) ? Path.Combine(Path.GetTempPath(), "LbxEngine") : output;
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public static IEnumerable<PrinterData> All => Printers.Concat(Registered);
        public static PrinterData FindPrinter(string name) => All.FirstOrDefault(p => p.Name == name);
        public static ModelData FindModel(string name) => Models.FirstOrDefault(m => m.Name == name);

        /// <summary>The next free job number in the output folder, with its file prefix reserved.</summary>
        public static (int Id, string Prefix) NewJob(string kind)
        {
            lock (Printers)
            {
                var folder = OutputFolder;
                int id = 1;
                while (File.Exists(Path.Combine(folder, $"{kind}-{id}.txt"))) id++;
                File.WriteAllText(Path.Combine(folder, $"{kind}-{id}.txt"), "");
                return (id, Path.Combine(folder, $"{kind}-{id}"));
            }
        }
    }

    /// <summary>A printer of the catalogue.</summary>
    public class IPrinter
    {
        public PrinterData Info;
        public ModelData Model;
        public string Settings = "";
        bool printing;
        readonly List<byte[]> spool = new List<byte[]>();

        public IPrinter(PrinterData info)
        {
            Info = info;
            Model = Catalogue.FindModel(info.Model);
        }

        /// <summary>The loaded media: a paper of the model, else one of another model's (a roll the model does not list).</summary>
        public PaperData Media => Model?.Papers.FirstOrDefault(p => p.Id == Info.MediaId) ?? Catalogue.Models.SelectMany(m => m.Papers).FirstOrDefault(p => p.Id == Info.MediaId);

        /// <summary>Paper left on the loaded roll, LBX units.</summary>
        public int Remaining => Math.Max(0, (Media?.MaxLength ?? 0) - Info.Used);

        /// <summary>
        /// Prints the pages copies times: writes each page image once and a job record. After each
        /// printed page the progress callback gets the count printed so far; false from it stops the job.
        /// Each printed page uses its length (LBX units, where given) from the loaded roll.
        /// </summary>
        public int Print(IList<byte[]> pages, int copies, string settings, Func<int, bool> progress, out bool canceled, IList<int> lengths = null)
        {
            var (id, prefix) = Catalogue.NewJob("job");
            for (int i = 0; i < pages.Count; i++) File.WriteAllBytes($"{prefix}-page{i + 1}.png", pages[i]);
            int printed = 0;
            canceled = false;
            while (printed < copies * pages.Count && !canceled)
            {
                printed++;
                if (lengths != null) Info.Used += lengths[(printed - 1) % pages.Count];
                canceled = progress != null && !progress(printed);
            }
            var record = new StringBuilder()
                .AppendLine($"printer={Info.Name}").AppendLine($"model={Info.Model}").AppendLine($"port={Info.Port}")
                .AppendLine($"copies={copies}").AppendLine($"printed={printed}").AppendLine($"pages={pages.Count}")
                .AppendLine($"status={(canceled ? "canceled" : "done")}").AppendLine($"settings={settings}");
            File.WriteAllText(prefix + ".txt", record.ToString());
            return id;
        }

        public int StartPrint(string settings)
        {
            Settings = settings;
            spool.Clear();
            printing = true;
            return 0;
        }

        public bool AddPage(byte[] page)
        {
            if (printing) spool.Add(page);
            return printing;
        }

        public int EndPrint(int copies, out bool canceled)
        {
            canceled = !printing;
            printing = false;
            return canceled ? 0 : Print(spool, copies, Settings, null, out canceled);
        }
    }
}
