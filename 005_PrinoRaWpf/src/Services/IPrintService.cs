/*
 * Contract for printing an ILbx asynchronously with print and database settings; it reports
 * printed counts through a callback and takes a cancellation token.
 */
using LibLbx;

namespace PrinoRa.Wpf.Services;

public interface IPrintService
{
    Task<PrintResult> Print(
        ILbx lbx,
        LbxPrintSettings settings,
        DatabasePrintSettings databaseSettings,
        Action<int> printedCountChanged,
        CancellationToken cancellationToken);
}
