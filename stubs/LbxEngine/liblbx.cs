// Stands in for the native label engine's liblbx layer: the engine start-up and shut-down with its
// four named locks (Initialization), the date and time formats, and the transfer service: label
// files converted to the printer's stored-file form and sent to the printer, which writes them with
// a record into the output folder (see printsdk) and remembers them per printer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace liblbx
{
    public class StoredContent
    {
        public string Name, Type, Database;
        public int Key, Size;
        public DateTime Updated;
    }

    public class ITransferService
    {
        static readonly Dictionary<string, List<StoredContent>> stored = new Dictionary<string, List<StoredContent>>();
        public readonly printsdk.PrinterData Printer;
        public readonly printsdk.ModelData Model;

        public ITransferService(printsdk.PrinterData printer)
        {
            Printer = printer;
            Model = printsdk.Catalogue.FindModel(printer.Model);
        }

        /// <summary>The printer's stored-files; null while it is offline.</summary>
        public List<StoredContent> Contents
        {
            get { lock (stored) return !Printer.Online ? null : stored.TryGetValue(Printer.Name, out var list) ? list : stored[Printer.Name] = new List<StoredContent>(); }
        }

        /// <summary>Writes a stored-file: a header of key=value lines, a --- line, then the content.</summary>
        public static void Convert(string path, string type, int key, string name, string database, byte[] content)
        {
            var header = $"type={type}\nkey={key}\nname={name}\ndatabase={database}\n---\n";
            File.WriteAllBytes(path, Encoding.UTF8.GetBytes(header).Concat(content).ToArray());
        }

        public static Dictionary<string, string> ReadHeader(string path)
        {
            return File.ReadLines(path).TakeWhile(l => l != "---").Select(l => l.Split('=', 2)).Where(a => a.Length == 2).ToDictionary(a => a[0], a => a[1]);
        }

        /// <summary>
        /// Sends a stored-file to an online printer: copied with a record into the output folder. A package
        /// (.blf, a zip of stored-files) sends each stored-file in it. A database (sent under key 0)
        /// gets a key of its own among the databases and replaces the one of its name.
        /// </summary>
        public bool Transfer(string path)
        {
            if (!File.Exists(path) || Model == null || Model.TransferKeys == 0 || !Printer.Online) return false;
            if (Path.GetExtension(path) == ".blf") return TransferPackage(path);
            var header = ReadHeader(path);
            if (!header.ContainsKey("type")) return false;
            var (_, prefix) = printsdk.Catalogue.NewJob("transfer");
            File.Copy(path, prefix + Path.GetExtension(path), true);
            File.WriteAllText(prefix + ".txt", $"printer={Printer.Name}\nmodel={Printer.Model}\nfile={Path.GetFileName(path)}\n" + string.Concat(header.Select(h => $"{h.Key}={h.Value}\n")));
            var content = new StoredContent { Name = header["name"], Type = header["type"], Database = header.GetValueOrDefault("database", ""), Key = int.Parse(header.GetValueOrDefault("key", "0")), Size = (int)new FileInfo(path).Length, Updated = DateTime.Now };
            lock (stored)
            {
                bool database = content.Type == "VariableData";
                Contents.RemoveAll(c => c.Type == content.Type && (database ? c.Name == content.Name : c.Key == content.Key));
                if (database) content.Key = Contents.Where(c => c.Type == content.Type).Select(c => c.Key).DefaultIfEmpty(0).Max() + 1;
                Contents.Add(content);
            }
            return true;
        }

        bool TransferPackage(string path)
        {
            var folder = Directory.CreateTempSubdirectory("blf").FullName;
            try
            {
                ZipFile.ExtractToDirectory(path, folder);
                return Directory.GetFiles(folder).All(Transfer);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>Removes the stored-files of the given keys and types from an online printer.</summary>
        public bool Delete(IEnumerable<(int Key, string Type)> files)
        {
            lock (stored) return Printer.Online && Contents.RemoveAll(c => files.Contains((c.Key, c.Type))) > 0;
        }
    }

    /// <summary>The engine's date and time formats, as .NET format strings.</summary>
    public static class DateTimeFormats
    {
        public static readonly string[] Date = { "yyyy/MM/dd", "MM/dd/yyyy", "dd/MM/yyyy", "yyyy-MM-dd", "MMMM d, yyyy", "d MMMM yyyy", "ddd, MMM d, yyyy", "yy/M/d" };
        public static readonly string[] Time = { "HH:mm", "h:mm tt", "H:mm", "HH:mm:ss" };

        public static string Format(bool isDate, int format, DateTime value)
        {
            var list = isDate ? Date : Time;
            return value.ToString(list[Math.Clamp(format, 0, list.Length - 1)], CultureInfo.InvariantCulture);
        }
    }

    public static class Initialization
    {
        /// <summary>Language, application name and font folder the engine was started with.</summary>
        public static string Language { get; private set; }
        public static string Application { get; private set; }
        public static string FontDirectory { get; private set; }
        public static bool IsInitialized { get; private set; }

        public static object Ipc { get; private set; }
        public static object PrintSdk { get; private set; }
        public static object ModelInfo { get; private set; }
        public static object DataMigration { get; private set; }

        public static bool Initialize(string language, string application, string fontDirectory)
        {
            Language = language;
            Application = application;
            FontDirectory = fontDirectory;
            IsInitialized = true;
            return IsInitialized;
        }

        public static void Uninitialize()
        {
            IsInitialized = false;
        }

        public static void InitializeCriticalSection_Ipc() { Ipc = new object(); }
        public static void InitializeCriticalSection_PrintSdk() { PrintSdk = new object(); }
        public static void InitializeCriticalSection_ModelInfo() { ModelInfo = new object(); }
        public static void InitializeCriticalSection_DataMigration() { DataMigration = new object(); }
        public static void DestroyCriticalSection_Ipc() { Ipc = null; }
        public static void DestroyCriticalSection_PrintSdk() { PrintSdk = null; }
        public static void DestroyCriticalSection_ModelInfo() { ModelInfo = null; }
        public static void DestroyCriticalSection_DataMigration() { DataMigration = null; }
    }
}
