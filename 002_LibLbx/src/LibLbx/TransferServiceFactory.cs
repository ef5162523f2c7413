using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Security;

namespace LibLbx
{
  public class TransferServiceFactory
  {
    /// <summary>
    /// The transfer service of the printer; null if the engine knows no such printer.
    /// </summary>
    public static ITransferService Get(PrinterInfo info)
    {
      var printer = printsdk.Catalogue.FindPrinter(info?.Name);
      return printer == null ? null : new TransferService(new liblbx.ITransferService(printer));
    }
  }
}
