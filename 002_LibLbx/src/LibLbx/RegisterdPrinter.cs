using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Security;

namespace LibLbx
{
  public class RegisterdPrinter
  {
    /// <summary>
    /// Makes a printer the engine's catalogue does not list known to it, with its model's data.
    /// </summary>
    public static void Add(PrinterInfo info)
    {
      lock (printsdk.Catalogue.Registered)
      {
        printsdk.Catalogue.Registered.RemoveAll(p => p.Name == info.Name);
        printsdk.Catalogue.Registered.Add(new printsdk.PrinterData { Name = info.Name, Model = info.Model, Port = info.Port, Online = true, Firmware = "" });
      }
    }

    /// <summary>
    /// Clears the registered printers in the engine.
    /// </summary>
    public static void Clear()
    {
      lock (printsdk.Catalogue.Registered)
      {
        printsdk.Catalogue.Registered.Clear();
      }
    }
  }
}
