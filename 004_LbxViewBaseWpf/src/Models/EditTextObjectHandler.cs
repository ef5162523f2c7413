/*
 * Drives in-place editing of one selected text object on a canvas. StartEdit takes the first
 * selected object if it is a text object, marks it as editing and focuses the IME editor; EndEdit
 * closes the edit again. While editing, callbacks registered with the object handler in the
 * constructor move the caret and selection for mouse, caret-key, select-all and IME events.
 * AddText and DeleteText change the text through one shared routine that resizes the object and
 * requests a rerender. SetIme, SetUndoManager and SetLpToDpPoint need to run before StartEdit,
 * since StartEdit uses their fields directly.
 */
using LibLbx;
using LbxViewBase.Wpf.Util;
using LbxViewBase.Wpf.Views;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using static LbxViewBase.Wpf.Models.LbxViewParameter;

namespace LbxViewBase.Wpf.Models;

internal class EditTextObjectHandler : IEditTextObjectHandler, INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;
    private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
    {
        PropertyChanged?.Invoke(this, new(propertyName));
    }

    // ITextObj型として保持する
    private ITextObj? _selectedTextObject;
    /// <summary>
    /// Text at the moment the current undo grouping began; IsTextEdited compares against it to
    /// decide whether the pending undo point is resolved.
    /// </summary>
    private string _beforeEditingTextContent = string.Empty;
    /// <summary>
    /// Caret index recorded on mouse down and used as the fixed anchor while a drag extends the
    /// selection; -1 until the first press.
    /// </summary>
    private int _previousCaretIndex = -1;
    private ImeEditor ImeEditor;
    private CaretElement Caret;
    private IUndoManager _undoManager;

    /// <summary>
    /// Maps a logical rectangle to device coordinates; used for caret placement and, through the
    /// Top coordinate, for converting font sizes.
    /// </summary>
    private Func<Rectangle, Rectangle> _lpToDpConverter;
    private readonly IPtCanvas _ptCanvas;
    private readonly ILbxObjectHandler _lbxObjectHandler;

    public string Text
    {
        get => _selectedTextObject?.Text!;
        set
        {
            // SetText ignores the value when no object is being edited, but the change
            // notification is raised anyway.
            SetText(value);
            NotifyPropertyChanged(nameof(Text));
        }
    }

    public CaretSelectionInfo? CaretSelectionInfo
    {
        get => GetSelectionRange();
        set
        {
            // Uses the value-equality operator, so assigning an identical range moves no caret,
            // requests no rerender and raises no notification.
            if(GetSelectionRange() == value)
            {
                return;
            }
            SetSelectionRange(value!);
            NotifyPropertyChanged(nameof(CaretSelectionInfo));
        }
    }

    public void SetIme(ImeEditor imeEditor)
    {
        ImeEditor = imeEditor;
        // When the IME editor hides its caret and the text differs from the snapshot, the pending
        // undo point is resolved, a new one is opened and the snapshot is retaken, which closes
        // off the text typed so far before the next run of typing.
        ImeEditor.SetHideCaret(() =>
        {
            if (IsTextEdited)
            {
                _undoManager?.ResolvePotentialUndoPoint();
                _undoManager?.CreatePotentialUndoPoint();
                _beforeEditingTextContent = Text;
            }
            HideCaret();
        });
    }

    public void SetCaretElement(CaretElement caret)
    {
        Caret = caret;
    }

    public void SetUndoManager(IUndoManager undoManager)
    {
        _undoManager = undoManager;
    }

    // 文字オブジェクト編集開始
    public void StartEdit()
    {
        // Only the first selected object counts, and only when it is a text object; otherwise the
        // call does nothing.
        var selectTextObject = _lbxObjectHandler.GetSelectedPtObjs().FirstOrDefault() as ITextObj;
        if (selectTextObject != null)
        {
            if (_selectedTextObject != null)
            {
                // Choosing the object already in edit keeps its undo point and snapshot untouched;
                // a different object ends the current edit first.
                if(_selectedTextObject.Equals(selectTextObject))
                {
                    return;
                }
                else
                {
                    EndEdit();
                }
            }
            // The undo point is opened before the snapshot is taken, so IsTextEdited later
            // measures changes against the text at this point.
            _undoManager.CreatePotentialUndoPoint();
            _beforeEditingTextContent = selectTextObject.Text;
            _selectedTextObject = selectTextObject;
            // 文字オブジェクト編集開始
            _selectedTextObject.IsEditing = true;
            _selectedTextObject.SetCurrentFont();
            SetImeFont();
            ImeEditor.Focus();
            // Raises the caret-range notification so bindings read the caret and selection of the
            // newly edited object.
            NotifyPropertyChanged(nameof(CaretSelectionInfo));
        }
    }

    private bool IsTextEdited => _beforeEditingTextContent != Text;

    // 文字オブジェクト編集終了
    public void EndEdit()
    {
        // The point is resolved only when the text differs from the snapshot, but it is deleted in
        // every case, so an edit that leaves the text as it was adds no undo step.
        if (IsTextEdited)
        {
            _undoManager.ResolvePotentialUndoPoint();
        }

        _undoManager.DeletePotentialUndoPoint();

        _selectedTextObject!.IsEditing = false;
        _selectedTextObject.SetCurrentFont(false);

        // An empty text object is removed on exit, except when the exit comes from dragging the
        // editing text to move or resize it; then the object is kept.
        if(_lbxObjectHandler.CurrentState != ILbxObjectHandler.State.DraggingEditingTextToMove &&
            _lbxObjectHandler.CurrentState != ILbxObjectHandler.State.DraggingEditingTextToResize)
        {
            _lbxObjectHandler.RemoveEmptyTextObj(_selectedTextObject);
        }
        _selectedTextObject = null;

        _beforeEditingTextContent = string.Empty;
        if(_lbxObjectHandler.CurrentState == ILbxObjectHandler.State.SelectedObjects)
        {
            _lbxObjectHandler.SelectedObjects.AddRange([]);
        }
    }

    internal EditTextObjectHandler(IPtCanvas ptCanvas, ILbxObjectHandler lbxObjectHandler)
    {
        _ptCanvas = ptCanvas;
        _lbxObjectHandler = lbxObjectHandler;

        // マウス押下時, 文字オブジェクトの編集モードに移行する
        _lbxObjectHandler.SetMouseDownOnEditingTextNotify((Point point) =>
        {
            var selectedTextObject = _selectedTextObject;
            if (selectedTextObject is null) return;
            var nCaretPos = selectedTextObject.GetCaretPos(_ptCanvas, point);
            CaretSelectionInfo = new CaretSelectionInfo(nCaretPos, nCaretPos, 0);
            _previousCaretIndex = nCaretPos;
        });

        // マウスドラッグ時, 文字オブジェクトの範囲選択モードに移行する
        _lbxObjectHandler.SetMouseMoveOnEditingTextNotify((Point point) =>
        {
            var selectedTextObject = _selectedTextObject;
            if (selectedTextObject is null) return;
            var nCaretPos = selectedTextObject.GetCaretPos(_ptCanvas, point);
            if (nCaretPos == _previousCaretIndex)
            {
                // マウスカーソルが移動していない場合は範囲選択は行わない
                return;
            }

            // Caret and start both go to the lower index and the length is the distance. Dragging
            // left from anchor 5 to 2 gives caret 2, start 2, length 3, the same as dragging right
            // from 2 to 5.
            CaretSelectionInfo = new CaretSelectionInfo(
                Math.Min(nCaretPos, _previousCaretIndex), 
                Math.Min(nCaretPos, _previousCaretIndex), 
                Math.Abs(nCaretPos - _previousCaretIndex));
        });

        // Caret-key moves are passed to the text object with the Shift and Ctrl flags. The current
        // font and the IME font are then refreshed for the new caret position.
        _lbxObjectHandler.SetMoveCaretOnEditingTextNotify((InputKey key, bool shift, bool ctrl) =>
        {
            var selectedTextObject = _selectedTextObject;
            if (selectedTextObject is null) return;
            selectedTextObject.MoveCaret(_ptCanvas, key, shift, ctrl);
            selectedTextObject.SetCurrentFont();
            SetImeFont();
            NotifyPropertyChanged(nameof(CaretSelectionInfo));
        });

        _lbxObjectHandler.SetCompleteImeCompositionNotify(() =>
        {
            // Returns false when no IME editor has been set.
            return ImeEditor?.CompleteComposition() ?? false;
        });

        _lbxObjectHandler.SetSelectAllOnEditingText(() =>
        {
            // Selects the whole text and puts the caret at 0.
            CaretSelectionInfo = new CaretSelectionInfo(0, 0, Text.Length);
        });
    }

    public void SetLpToDpPoint(Func<Rectangle, Rectangle> converter)
    {
        _lpToDpConverter = converter;
    }

    public void SetImeFont()
    {
        var selectedTextObject = _selectedTextObject;
        if (selectedTextObject is null) return;
        var fontProperty = selectedTextObject.GetFontProperty();
        // The logical font size is passed through the converter as a rectangle's Top, so it is
        // scaled like a vertical coordinate. It is written back in device units before the IME
        // editor gets the font.
        var lpSize = new Rectangle(0, fontProperty.FontSize, 0, 0);
        fontProperty.FontSize = _lpToDpConverter(lpSize).Top;
        ImeEditor._font = fontProperty;
    }

    private void SetText(string text)
    {
        var selectedTextObject = _selectedTextObject;
        if (selectedTextObject is null) return;
        // CRLF pairs are stored as a single CR, so a\r\nb becomes a\rb; EditText likewise treats
        // '\r' as the line break.
        selectedTextObject.Text = text.Replace("\r\n", "\r");
        // After the text changes, this runs the same follow-up sequence that ends EditText: cell
        // sizes, the modified call, the selected-text flag and a rerender request.
        _lbxObjectHandler.UpdateCellObjsSize();
        _lbxObjectHandler.SetModified(false);
        _lbxObjectHandler.SelectedTextChanged.Value = false;
        _lbxObjectHandler.IsRerenderRequired.Value = true;
    }

    bool EditText(Func<ITextObj, bool> process)
    {
        bool isEdited = false;
        // Edits apply only in the editing and dragging-on-editing states; otherwise nothing
        // changes and false is returned.
        if (_lbxObjectHandler.CurrentState == ILbxObjectHandler.State.EditingText ||
            _lbxObjectHandler.CurrentState == ILbxObjectHandler.State.DraggingOnEditingText)
        {
            var selectedTextObject = _selectedTextObject;
            if (selectedTextObject is null) return isEdited;
            // Captured before the edit: whether an auto-length object started empty, and its font
            // size. Both are needed to undo a font shrink caused by the first input.
            var isTextEmpty = selectedTextObject.IsAutoLen && string.IsNullOrEmpty(selectedTextObject.Text);
            var fontSize = selectedTextObject.GetFontProperty().FontSize;
            // Resize-by-input mode is switched on around the edit and the block resize, and
            // switched off afterwards.
            selectedTextObject.SetResizebyInput(true);
            isEdited = true;
            process(selectedTextObject);
            selectedTextObject.ResizeBlock(true, true, HandleNumber.Nowhere);
            selectedTextObject.SetResizebyInput(false);
            // If an empty auto-length object became single-line text with a smaller font, the
            // whole text is selected and set back to the original size. The selection is then
            // collapsed at where it ended after the input. For example, input that shrank size 12
            // to 10 gets size 12 back.
            if (isTextEmpty && !selectedTextObject.Text.Contains('\r') && 
                selectedTextObject.GetFontProperty().FontSize < fontSize)
            {
                var selectionEnd = selectedTextObject.SelectionEnd;
                selectedTextObject.SelectionStart = 0;
                selectedTextObject.SelectionEnd = selectedTextObject.Text.Length;
                selectedTextObject.SetFontSize(fontSize);
                selectedTextObject.SelectionStart = selectionEnd;
                selectedTextObject.SelectionEnd = selectionEnd;
            }
            selectedTextObject.SetCurrentFont();
            SetImeFont();
            NotifyPropertyChanged(nameof(CaretSelectionInfo));
            // The owning table, if one is selected, is resized after its cell text changed.
            _lbxObjectHandler.SelectedTableObj?.UpdateSize();
            _lbxObjectHandler.SetModified(false);
            _lbxObjectHandler.SelectedTextChanged.Value = false;
            _lbxObjectHandler.IsRerenderRequired.Value = true;
        }
        return isEdited;
    }

    public void AddText(string text)
    {
        EditText(textObject =>
        {
            textObject.AddText(text);
            return true;
        });
    }

    /// <summary>
    /// 文字削除
    /// </summary>
    public bool DeleteText(int nCnt)
    {
        return EditText(textObject =>
        {
            // The deletion call without the flag runs only when the call with true returns true.
            if (textObject.DeleteText(nCnt, true))
            {
                textObject.DeleteText(nCnt);
                return true;
            } 
            return false;
        });
    }

    private CaretSelectionInfo? GetSelectionRange()
    {
        var selectedTextObject = _selectedTextObject;
        if (selectedTextObject is null) return null;
        // Length is end minus start, so start 3 and end 7 give length 4; SetSelectionRange
        // reverses this.
        return new CaretSelectionInfo(
            selectedTextObject.GetCaretPos(),
            selectedTextObject.SelectionStart,
            selectedTextObject.SelectionEnd - selectedTextObject.SelectionStart);
    }

    private void SetSelectionRange(CaretSelectionInfo info)
    {
        var selectedTextObject = _selectedTextObject;
        if (selectedTextObject is null) return;
        selectedTextObject.SetCaretPos(_ptCanvas, info.CaretIndex);
        selectedTextObject.SelectionStart = info.SelectionStart;
        // End is rebuilt as start plus length, so start 2 and length 3 give end 5.
        selectedTextObject.SelectionEnd = info.SelectionStart + info.SelectionLength;

        // フォントサイズを再設定する
        selectedTextObject.SetCurrentFont();
        SetImeFont();

        // Only a rerender request is raised here; the caret and the selection highlight are drawn
        // in RenderWithCanvasAttached.
        _lbxObjectHandler.IsRerenderRequired.Value = true;
    }

    internal void CanvasAttachedRenderHandler(object sender, CanvasRenderEventArgs e)
    {
        RenderWithCanvasAttached();
    }

    internal void RenderWithCanvasAttached()
    {
        // Inside the editing states the object's caret is shown on the canvas and its rectangle is
        // passed on to the IME editor and the caret element; in any other state the caret is
        // hidden.
        if(_lbxObjectHandler.CurrentState == ILbxObjectHandler.State.EditingText ||
            _lbxObjectHandler.CurrentState == ILbxObjectHandler.State.DraggingOnEditingText)
        {
            var selectedTextObject = _selectedTextObject;
            if (selectedTextObject is null) return;
            // The rubber band is drawn only for a text object that is not in a selected table.
            if (_lbxObjectHandler.SelectedTableObj is null)
            {
                selectedTextObject.DrawRubberBand(_ptCanvas);
            }

            selectedTextObject.ShowCaret(_ptCanvas);
            // The canvas caret rectangle is in logical units. It is converted to device units,
            // normalized, fitted into an empty table cell if needed, then shifted by the top-left
            // margin.
            Rectangle caretRect = _lpToDpConverter(_ptCanvas.LpCaretRect);
            caretRect = caretRect.Normalize();
            caretRect = AdjustCaretRectForEmptyTableCell(selectedTextObject, caretRect);
            caretRect.Offset(TopLeftMargin, TopLeftMargin);
            ImeEditor.SetCaretRect(caretRect);
            _lbxObjectHandler.IsScrollRequired.Value = true;

            // 文字列が選択されていたら
            if (selectedTextObject.SelectionStart != selectedTextObject.SelectionEnd)
            {
                // A non-empty selection draws the highlight and hides the caret; a collapsed
                // selection shows the caret instead.
                selectedTextObject.DrawSelect(_ptCanvas);
                HideCaret();
            }
            else
            {
                ShowCaret(caretRect);
            }
        }
        else
        {
            HideCaret();
        }
    }

    private Rectangle AdjustCaretRectForEmptyTableCell(ITextObj textObject, Rectangle nativeCaretRect)
    {
        return EmptyTableCellCaret.Adjust(
            nativeCaretRect,
            _lbxObjectHandler.SelectedTableObj,
            textObject,
            _lpToDpConverter);
    }

    /// <summary>
    /// Draws the caret as a thin bar. One side keeps the rectangle's size, and the other becomes 2
    /// px when the kept side exceeds 16, otherwise 1 px.
    /// </summary>
    internal void ShowCaret(Rectangle rect)
    {
        if (_selectedTextObject is not null)
        {
            int caretWidth = rect.Width;
            int caretHeight = rect.Height;
            
            // 文字オブジェクトの角度を取得する
            var angle = _selectedTextObject.GetPosProperty().Angle;

            // Horizontal text at 0 or 180 degrees gets a thin width, so a rectangle 20 high gives
            // a 2 px wide caret and one 10 high gives 1 px. Vertical text at 0 or 180 and
            // horizontal text at 90 or 270 get a thin height instead. Any other angle gets a thin
            // width.
            if (_selectedTextObject.IsVertical) // 縦書きの場合
            {
                // カーソルの太さが16より大きい場合は2pxにする
                if ((angle == 0 || angle == 180))
                {
                    caretHeight = (caretWidth > 16) ? 2 : 1;
                }
                else
                {
                    caretWidth = (caretHeight > 16) ? 2 : 1;
                }
            }
            else // 横書きの場合
            {
                // 横書きで角度が90度または270度の場合は、カーソルの高さをcaretWidthにする
                if ((angle == 90) || (angle == 270))
                {
                    caretHeight = (caretWidth > 16) ? 2 : 1;
                }
                // 横書きで角度が0度または180度の場合は、カーソルの太さをcaretHeightにする
                else 
                {
                    caretWidth = (caretHeight > 16) ? 2 : 1;
                }
            }
            Caret?.SetCaretRect(
                new System.Windows.Rect((double)rect.X, (double)rect.Y, (double)caretWidth, (double)caretHeight));
        }
    }

    internal void HideCaret()
    {
        // Passes false and true to the caret's blink animation; does nothing before
        // SetCaretElement has been called.
        Caret?.SetBlinkAnimation(false, true);
    }
}
