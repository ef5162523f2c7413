/*
 * Runs a print job through IPrintService and, when it has not finished at once, shows a progress
 * dialog that can cancel it. Progress flows from the service's callback into a ReactiveProperty
 * the dialog is given, and cancellation flows back through the token source whose token Print
 * receives. Awaiting the task yields its own PrintResult, or Canceled when it throws.
 */
using LibLbx;
using PrinoRa.Wpf.Services;
using Reactive.Bindings;

namespace PrinoRa.Wpf.Model
{
    /// <summary>
    /// 印刷ジョブと印刷進捗ダイアログ表示を行うためのエージェント
    /// </summary>
    public class PrintProgressAgent
    {

        private readonly IPrintService _printService;
        private readonly IWindowService _windowService;

        public PrintProgressAgent(IPrintService printService, IWindowService windowService)
        {
            _printService = printService;
            _windowService = windowService;
        }

        /// <summary>
        /// The token source and progress property are disposed on return, which on the normal path
        /// is after the task has completed.
        /// </summary>
        public async Task<PrintResult> PrintAsync(ILbx lbx, LbxPrintSettings lbxPrintSettings, DatabasePrintSettings databasePrintSettings, string documentName, string portName, int totalLabelCount)
        {
            // キャンセルが押された場合に印刷処理に伝搬するためのトークンソース
            using var cancelTokenSource = new CancellationTokenSource();  

            // 印刷進捗ダイアログのプロパティ情報のReactivePropertyを作成する
            using var printedCount = new ReactiveProperty<int>(0);

            // 印刷実行
            var task = _printService.Print(lbx, lbxPrintSettings, databasePrintSettings, count => printedCount.Value = count, cancelTokenSource.Token);

            // 印刷がまだ完了していないかを判断する
            if (!task.IsCompleted)
            {
                // 印刷が完了していない場合は進捗を表示するダイアログを表示する
                PrintProgressInfo printProgressInfo = new()
                {
                    DocumentName = documentName,
                    PrinterName = lbx.CurrentPrinterName,
                    PortName = portName,
                    TotalLabelCount = totalLabelCount,
                    PrintedCount = printedCount,
                    Completion = task
                };
                // Any dialog result other than OK requests cancellation through the token passed
                // to Print.
                _windowService.ShowPrintProgressDialog(printProgressInfo, result =>
                {
                    // OK以外の場合はすべてキャンセル扱い
                    if(result.Result != Prism.Services.Dialogs.ButtonResult.OK)
                        cancelTokenSource.Cancel();
                });
            }

            // 印刷の実行または中止のリザルトを取得するために結果待ち
            try
            {
                // Every exception, not only cancellation, is reported as Canceled, so print
                // failures are not told apart from user cancels here.
                return await task;
            }
            catch (Exception)
            {
                // 例外が発生した場合はuser_cancel扱い
                return new PrintResult()
                {
                    Code = PrintResult.ErrorCode.Canceled
                };
            }
        }
    }
}
