namespace PrinoRa.Wpf.Behaviors;

/// <summary>
/// An item that offers data for a drop outside its own list. Null means it offers nothing.
/// </summary>
public interface IExternalDragPayloadProvider
{
    byte[] GetExternalDragPayload();
}
