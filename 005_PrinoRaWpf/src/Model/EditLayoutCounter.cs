using System;
using System.Reactive.Disposables;
using LbxViewBase.Wpf.Models;

namespace PrinoRa.Wpf.Model;

/// <summary>
/// 現在のエディターページがレイアウトの編集された状態にあるかの判定を補助するクラス
/// </summary>
public class EditLayoutCounter : IDisposable
{
    /// <summary>
    /// 特定のイベントを押下/取消を引数の数値を足したり引いたりして変更する。
    /// 例えばスタイルの変更で Redo を押下するとカウントが増え、Undoすると減る。
    /// </summary>
    private int? _counter = 0;

    /// <summary>
    /// カウントが 0 なら true 変化なら false
    /// </summary>
    public bool IsZero => _counter == 0;

    private readonly CompositeDisposable _disposables = [];

    /// <summary>
    /// The counter tracks how far the history sits from the point of the last Reset: adds and redos
    /// count up and undos count down, so undoing back to that point gives IsZero again. A new edit
    /// made after undoing past that point clears the redo history, so the saved state can no
    /// longer be reached and the count stays unset until the next Reset.
    /// </summary>
    public EditLayoutCounter(IUndoManager undoManager)
    {
        undoManager.UndoRedoHistoryChanged += UndoRedoHistoryChangedHandler;
        _disposables.Add(Disposable.Create(() => undoManager.UndoRedoHistoryChanged -= UndoRedoHistoryChangedHandler));
    }

    public void Dispose()
    {
        _disposables.Dispose();
    }

    /// <summary>
    /// Call this when the layout counts as saved, so IsZero means no unsaved edits.
    /// </summary>
    public void Reset() 
        => _counter = 0;

    private void UndoRedoHistoryChangedHandler(object sender, UndoRedoHistoryChangedEventArgs e)
    {
        switch (e.Type)
        {
            // 変更を加えた場合
            case UndoRedoHistoryChangedEventArgs.TriggerType.Register:
                _counter = _counter < 0 ? null : _counter + 1;
                break;

            // UNDO された場合
            case UndoRedoHistoryChangedEventArgs.TriggerType.Undo:
                _counter--;
                break;

            // Redo された場合
            case UndoRedoHistoryChangedEventArgs.TriggerType.Redo:
                _counter++;
                break;
        }
    }
}
