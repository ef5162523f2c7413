/*
 * Contract for in-place text editing of an object: setters inject a coordinate converter, IME,
 * undo manager and caret element, StartEdit and EndEdit bound an edit, and Text and
 * CaretSelectionInfo raise change notifications.
 */
using System.ComponentModel;
using LbxViewBase.Wpf.Views;
using Drawing = System.Drawing;

namespace LbxViewBase.Wpf.Models;

public interface IEditTextObjectHandler : INotifyPropertyChanged
{
    string Text { get; set; }
    CaretSelectionInfo CaretSelectionInfo { get; set; }

    void SetLpToDpPoint(Func<Drawing.Rectangle, Drawing.Rectangle> converter);
    void SetImeFont();
    void SetIme(ImeEditor ImeEditor);
    void SetUndoManager(IUndoManager undoManager);
    void SetCaretElement(CaretElement caret);

    void StartEdit();
    void EndEdit();

    void AddText(string s);
    bool DeleteText(int nCnt);
}
