/*
 * Keeps undo and redo history for an ILbx document as whole-document snapshots. Each point saves
 * the document to a time-stamped .lbx file in a pte6undo folder under the temp directory, and two
 * linked lists hold those paths with the newest last. Undo saves the current state onto the redo
 * list and loads the newest snapshot; Redo saves the current state onto the undo list and loads
 * the newest redo entry. MergeRegisterUndoPointAction takes a potential snapshot before an action
 * and keeps it only if the action calls RegisterUndoPoint, while IgnoringRegisterUndoPointAction
 * suppresses registration during an action.
 */
using LibLbx;
using System.IO;

namespace LbxViewBase.Wpf.Models;

public class UndoManager : IUndoManager
{
    public class UndoData
    {
        public string LbxPath = "";
    }

    /// <summary>
    /// Replaced in the constructor by the pte6undo subfolder, which Directory.CreateDirectory
    /// creates or leaves as it is.
    /// </summary>
    private readonly string _undoDirPath = Path.GetTempPath();

    private readonly LinkedList<UndoData> _undoList;
    private readonly LinkedList<UndoData> _redoList;
    /// <summary>
    /// Snapshot taken before a merged action and pending until resolved into _undoList or dropped;
    /// while set it makes CanUndo true and CanRedo false.
    /// </summary>
    private UndoData? _potentialUndo;
    /// <summary>
    /// When an append exceeds this cap the oldest entry is removed, so the 33rd point drops the
    /// first.
    /// </summary>
    private const int MaxUndoCount = 32;

    private readonly ILbx _lbx;
    /// <summary>
    /// Created unowned; held while a merged or ignoring action runs.
    /// </summary>
    private readonly Mutex _mutex = new(false);
    /// <summary>
    /// While above zero, the public RegisterUndoPoint only sets _undoRegisterAttempted, which
    /// MergeRegisterUndoPointAction reads to keep or drop its potential point.
    /// </summary>
    private int _ignoreRegisterUndoPointCount;
    private bool _undoRegisterAttempted;

    public UndoManager(ILbx lbx)
    {
        _lbx = lbx;
        _undoList = new LinkedList<UndoData>();
        _redoList = new LinkedList<UndoData>();

        var dirPath = Path.Combine(Path.GetTempPath(), "pte6undo");
        Directory.CreateDirectory(dirPath);
        _undoDirPath = dirPath;
    }

    private string CurrentTimeSavePath()
    {
        // The four fraction digits give ten-thousandths of a second, so file names sort by save
        // time.
        var timeStamp = DateTime.Now.ToString("yyyyMMddHHmmssffff");
        var lbxPath = Path.Combine(_undoDirPath, $"{timeStamp}.lbx");
        return lbxPath;
    }

    public event EventHandler<UndoRedoHistoryChangedEventArgs>? UndoRedoHistoryChanged;
    public event EventHandler? BeforeUndo;
    public event EventHandler? BeforeRedo;
    public event EventHandler? AfterUndo;
    public event EventHandler? AfterRedo;

    public bool CanUndo => _undoList.Count > 0 || _potentialUndo != null;
    public bool CanRedo => _redoList.Count > 0 && _potentialUndo == null;

    public void RegisterUndoPoint()
    {
        if (_ignoreRegisterUndoPointCount > 0)
        {
            _undoRegisterAttempted = true;
            return;
        }
        RegisterUndoPoint(isFromRedo: false);
    }

    public void CreatePotentialUndoPoint()
    {
        var lbxPath = CurrentTimeSavePath();
        if (_lbx.Save(lbxPath))
        {
            _potentialUndo = new UndoData { LbxPath = lbxPath };
        }
    }

    public void DeletePotentialUndoPoint()
    {
        _potentialUndo = null;
    }

    public void ResolvePotentialUndoPoint()
    {
        if (_potentialUndo == null)
        {
            return;
        }
        // Accepting the pending snapshot counts as a new edit, so it is capped and reported as
        // Register like any registered point.
        _undoList.AddLast(_potentialUndo);
        _potentialUndo = null;

        if (_undoList.Count > MaxUndoCount)
        {
            _undoList.RemoveFirst();
        }
        OnUndoRedoHistoryChanged(UndoRedoHistoryChangedEventArgs.TriggerType.Register);
        // undo操作後に元の状態と異なる状態になったら、それまでのRedo履歴をクリアする
        _redoList.Clear();
    }

    private void RegisterUndoPoint(bool isFromRedo)
    {
        // A pending potential point is older than the state saved below, so it is appended first
        // to keep time order. From Redo this returns at once, since CanRedo requires no potential
        // point, so the redo list survives.
        ResolvePotentialUndoPoint();

        var lbxPath = CurrentTimeSavePath();
        if (_lbx.Save(lbxPath))
        {
            var undoData = new UndoData { LbxPath = lbxPath };
            _undoList.AddLast(undoData);
            if (_undoList.Count > MaxUndoCount)
            {
                _undoList.RemoveFirst();
            }
            // A redo reports itself once, as Redo.
            if (!isFromRedo)
            {
                OnUndoRedoHistoryChanged(UndoRedoHistoryChangedEventArgs.TriggerType.Register);
            }
        }

        if (!isFromRedo)
        {
            // undo操作後に元の状態と異なる状態になったら、それまでのRedo履歴をクリアする
            _redoList.Clear();
        }
    }

    public void IgnoringRegisterUndoPointAction(Action action)
    {
        // WaitOne(0) never blocks, and a Mutex the calling thread already owns is acquired again,
        // so nested calls on one thread take this branch; only while another thread holds it does
        // the action run without suppression.
        if (_mutex.WaitOne(0))
        {
            _ignoreRegisterUndoPointCount++;
            try
            {
                action();
            }
            finally
            {
                _ignoreRegisterUndoPointCount--;
                _mutex.ReleaseMutex();
            }
        }
        else
        {
            action();
        }
    }

    public bool MergeRegisterUndoPointAction(Action action)
    {
        // Only an outermost call merges: inside another ignoring or merging action the counter is
        // above zero, so the action runs directly, its RegisterUndoPoint calls count toward the
        // outer action, and this returns true.
        if (_ignoreRegisterUndoPointCount == 0 && _mutex.WaitOne(0))
        {
            // 指定アクション中にRegisterUndoPoint()が一度でも呼ばれたらundo対象として確定する
            // そうでなければ変更の無い操作として無視する
            _undoRegisterAttempted = false;
            _ignoreRegisterUndoPointCount++;
            // Snapshot of the state before the action; if the save fails, _potentialUndo is left
            // unchanged.
            CreatePotentialUndoPoint();
            try
            {
                action();
            }
            finally
            {
                _ignoreRegisterUndoPointCount--;
                if (_undoRegisterAttempted)
                {
                    ResolvePotentialUndoPoint();
                }
                else
                {
                    DeletePotentialUndoPoint();
                }
                _mutex.ReleaseMutex();
            }
            // Tells the caller whether the action was kept as an undo step.
            return _undoRegisterAttempted;
        }
        else
        {
            action();
            return true;
        }
    }

    public void Undo()
    {
        if (_undoList.Count == 0 && _potentialUndo == null)
        {
            return;
        }

        BeforeUndo?.Invoke(this, EventArgs.Empty);

        // Checked again because BeforeUndo handlers run first and may change the history.
        if (_undoList.Count == 0 && _potentialUndo == null)
        {
            return;
        }

        var lbxPath = CurrentTimeSavePath();
        // The state being undone goes onto the redo list; if saving fails, no redo entry is added
        // but the undo still proceeds.
        if (_lbx.Save(lbxPath))
        {
            _redoList.AddLast(new UndoData { LbxPath = lbxPath });
        }

        // A pending potential snapshot is newer than every list entry, so it is restored and
        // consumed first.
        if (_potentialUndo != null)
        {
            _lbx.Load(_potentialUndo.LbxPath);
            _potentialUndo = null;
        }
        else
        {
            _lbx.Load(_undoList.Last!.Value.LbxPath);
            _undoList.RemoveLast();
        }
        AfterUndo?.Invoke(this, EventArgs.Empty);

        OnUndoRedoHistoryChanged(UndoRedoHistoryChangedEventArgs.TriggerType.Undo);
    }

    public void Redo()
    {
        if (!CanRedo)
        {
            return;
        }

        // Saves the current state onto the undo list without reporting Register or clearing redo.
        RegisterUndoPoint(isFromRedo: true);

        // The newest redo entry is the state most recently undone.
        var undoData = _redoList.Last!.Value;
        BeforeRedo?.Invoke(this, EventArgs.Empty);
        _lbx.Load(undoData.LbxPath);
        AfterRedo?.Invoke(this, EventArgs.Empty);
        _redoList.RemoveLast();
        OnUndoRedoHistoryChanged(UndoRedoHistoryChangedEventArgs.TriggerType.Redo);
    }

    public void Clear()
    {
        _undoList.Clear();
        _redoList.Clear();
        _potentialUndo = null;
        OnUndoRedoHistoryChanged(UndoRedoHistoryChangedEventArgs.TriggerType.Clear);
    }

    protected virtual void OnUndoRedoHistoryChanged(UndoRedoHistoryChangedEventArgs.TriggerType type)
    {
        UndoRedoHistoryChanged?.Invoke(this, new UndoRedoHistoryChangedEventArgs(type));
    }
}
