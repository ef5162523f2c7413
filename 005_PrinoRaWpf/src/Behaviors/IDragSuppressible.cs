namespace PrinoRa.Wpf.Behaviors;

/// <summary>
/// An item that can refuse to start a drag, for example while it is being renamed.
/// </summary>
public interface IDragSuppressible
{
    bool IsDragSuppressed { get; }
}
