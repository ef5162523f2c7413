/*
 * Parameters for the print progress dialog; required init properties make callers set all six,
 * with PrintedCount carrying the running count and Completion the print task itself.
 */
using Reactive.Bindings;

namespace PrinoRa.Wpf.Model
{
    /// <summary>
    /// 印刷進捗ダイアログに表示するための印刷パラメータ等<br/>
    /// 印刷進捗ダイアログで表示するために印刷枚数はReactivePropertyで管理
    /// </summary>
    public class PrintProgressInfo
    {
        public required string DocumentName { get; init; }
        public required string PrinterName { get; init; }
        public required string PortName { get; init; }
        public required int TotalLabelCount { get; init; }
        public required IObservable<int> PrintedCount { get; init; }
        public required Task Completion { get; init; }
    }
}
