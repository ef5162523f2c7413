using System.Linq;

namespace LibLbx
{
    /// <summary>
    /// The printers the engine knows: its catalogue and the registered ones.
    /// </summary>
    public static class PrinterFactory
    {
        /// <summary>
        /// The printer of that name; null if there is none.
        /// </summary>
        public static IPrinter Get(string name)
        {
            var info = printsdk.Catalogue.FindPrinter(name);
            return info == null ? null : new Printer(new printsdk.IPrinter(info));
        }

        public static IPrinter Get(PrinterInfo info)
        {
            return Get(info?.Name);
        }

        public static PrinterInfo[] EnumPrinterInfo()
        {
            return printsdk.Catalogue.All.Select(p => new PrinterInfo { Name = p.Name, Model = p.Model, Port = p.Port }).ToArray();
        }
    }
}
