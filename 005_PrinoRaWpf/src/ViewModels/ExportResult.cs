/*
 * Outcome of an export: success, failure or cancellation.
 */
namespace PrinoRa.Wpf.ViewModels;
public enum ExportResult
{
    Success,
    Failed,
    Cancel,
}
