/*
 * Immutable holder pairing a progress task's result and progress type with optional untyped extra
 * information.
 */
using PrinoRa.Wpf.Model.Enums;
using PrinoRa.Wpf.ViewModels;

namespace PrinoRa.Wpf.Model;

public class ProgressTaskResult(ProgressResult result, object? info, ProgressType type)
{
    public ProgressResult Result { get; } = result;

    public object? Info { get; } = info;

    public ProgressType Type { get; } = type;
}
