/*
 * Event data naming which undo/redo history operation changed the history: registration, undo,
 * redo or clear.
 */
namespace LbxViewBase.Wpf.Models;

public class UndoRedoHistoryChangedEventArgs : EventArgs
{
    public enum TriggerType
    {
        Register,
        Undo,
        Redo,
        Clear
    }

    public TriggerType Type { get; }

    public UndoRedoHistoryChangedEventArgs(TriggerType type)
    {
        Type = type;
    }
}
