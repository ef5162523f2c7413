/*
 * Runs printing on a thread-pool task. Each progress callback reports the printed count and
 * returns false once the cancellation token is cancelled.
 */
using LibLbx;



namespace PrinoRa.Wpf.Services;



public class PrintService : IPrintService

{

    public Task<PrintResult> Print(ILbx lbx, LbxPrintSettings settings, DatabasePrintSettings? databaseSettings, Action<int> printedCountChanged, CancellationToken cancellationToken)

    {

        return Task.Run(

            () => Printing.Print(lbx, settings, databaseSettings, printedCount =>

            {

                printedCountChanged.Invoke(printedCount);

                return !cancellationToken.IsCancellationRequested;

            })

        );

    }

}
