/*
 * Undo and redo history. An ordinary point comes from RegisterUndoPoint. A potential point is
 * opened with CreatePotentialUndoPoint, then either confirmed with ResolvePotentialUndoPoint or
 * dropped with DeletePotentialUndoPoint. Before and after events bracket each Undo and Redo, and
 * UndoRedoHistoryChanged reports changes to the history.
 */
using System;

namespace LbxViewBase.Wpf.Models;

public interface IUndoManager
{
    // 実行
    public void IgnoringRegisterUndoPointAction(Action action);

    // 実行して、最後のポイントがこの範囲内であるかをチェックして、範囲内だったら Undo メモリをそのポイントを残して後ろを削除する
    public bool MergeRegisterUndoPointAction(Action action);

    // Undo 可能な操作かをチェックして可能ならばポイントを登録する
    public void RegisterUndoPoint();


    // ExecProgress で使用される（実行前の状態を一時保存しておいて、あとで、RegisterUndoPoint の代わりに ResolvePotencialUndoPoint で使用される）
    public void CreatePotentialUndoPoint();

    // ResolvePotencialUndoPoint を呼ばないまま破棄するための API （RollBack の代わり）
    public void DeletePotentialUndoPoint();

    // CreatePotencialUndoPoint で登録した未確定のポイントは確定する。
    public void ResolvePotentialUndoPoint();

    public bool CanUndo { get; }
    public bool CanRedo { get; }

    public event EventHandler<UndoRedoHistoryChangedEventArgs>? UndoRedoHistoryChanged;

    public event EventHandler? BeforeUndo;
    public event EventHandler? BeforeRedo;
    public event EventHandler? AfterUndo;
    public event EventHandler? AfterRedo;

    public void Undo();
    public void Redo();

    public void Clear();
}
