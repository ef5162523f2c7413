/*
 * Holds the line weight, line style, start and end edge styles and fill pattern shown for the
 * current selection, and writes user edits back to the selected objects or table cells. After
 * SubscribeSelectedObjectChanged attaches a handler, each selection change runs UpdateProperties,
 * which reduces the selection's draw properties with GetDistinctValueOrNull into the backing
 * fields and refreshes every binding at once. Setters send edits through EditDrawProperty and
 * EditObject, which pick the targets, register an undo point when an undo manager is set, apply
 * the change and request a re-render.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Media.Imaging;
using LibLbx;
using LbxViewBase.Wpf.Models;
using Prism.Mvvm;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Utils;

namespace PrinoRa.Wpf.Model;

/// <summary>
/// 選択オブジェクトの描画プロパティの編集機能を実装したクラス
/// </summary>
public class DrawingProperty : BindableBase, IDisposable
{
    #region Public Properties

    #region Weight Property
    /// <summary>
    /// ラインの太さの選択肢リスト
    /// </summary>
    public ObservableCollection<PenWidthDisplayObject> WeightList { get; }

    /// <summary>
    /// ラインの太さ
    /// </summary>
    public int? Weight
    {
        get => _weight;
        set
        {
            // An unchanged value returns here, so it produces no edit, undo point or notification.
            if (Equals(_weight, value)) 
                return;

            // During the binding refresh in UpdateProperties the value is ignored, and a null
            // value is always ignored, so the backing field keeps its old value and no object is
            // touched.
            if (!_isUpdating && value is not null)
            {
                // The objects are edited first; the field and the notification follow only after
                // the edit.
                EditDrawProperty(property => property.PenWidth = value.Value); 
                _weight = value;
                RaisePropertyChanged();
            }
        }
    }
    #endregion

    #region LineStyle Property
    /// <summary>
    /// ラインスタイルの選択肢のリスト
    /// </summary>
    public ObservableCollection<LineStyleDisplayObject<PenStyle>> LineStyleList { get; }

    /// <summary>
    /// ラインスタイル
    /// </summary>
    public PenStyle? LineStyle
    {
        get => _lineStyle;
        set
        {
            if (Equals(_lineStyle, value)) 
                return;

            if (!_isUpdating && value is not null)
            {
                EditDrawProperty(property => property.PenStyle = value.Value);
                _lineStyle = value;
                RaisePropertyChanged();
            }
        }
    }
    #endregion

    #region EdgeStleProperty
    /// <summary>
    /// 始端のラインスタイルの選択肢のリスト 
    /// </summary>
    public ObservableCollection<LineStyleDisplayObject<EdgeStyle>> StartEdgeStyleList { get; }

    /// <summary>
    /// 始端のラインスタイル
    /// </summary>
    public EdgeStyle? StartEdgeStyle
    {
        get => _startEdgeStyle;
        set
        {
            if (Equals(_startEdgeStyle, value)) 
                return;

            if (!_isUpdating && value is not null)
            {
                // If the new start style and the current end style are both Square or Round,
                // ChangeEdgeStyle sets both ends to the new style and returns true, so the end
                // field is mirrored and notified too; e.g. start Round with end Square makes both
                // Round. A null end style is passed as the enum's default value.
                var isAnotherEdgeChanged = ChangeEdgeStyle(value.Value, true, EndEdgeStyle.GetValueOrDefault());
                _startEdgeStyle = value;
                if (isAnotherEdgeChanged)
                    _endEdgeStyle = value;
                RaisePropertyChanged();
                if(isAnotherEdgeChanged)
                    RaisePropertyChanged(nameof(EndEdgeStyle));
            }
        }
    }

    /// <summary>
    /// 終端のラインスタイルの選択肢リスト 
    /// </summary>
    public ObservableCollection<LineStyleDisplayObject<EdgeStyle>> EndEdgeStyleList { get; }

    /// <summary>
    /// 終端のラインスタイル 
    /// </summary>
    public EdgeStyle? EndEdgeStyle
    {
        get => _endEdgeStyle;
        set
        {
            if (Equals(_endEdgeStyle, value)) 
                return;

            if (!_isUpdating && value is not null)
            {
                // Mirror of the start setter: with both ends Square or Round, the start field
                // follows the new end style and gets its own notification.
                var isAnotherEdgeChanged = ChangeEdgeStyle(value.Value, false, StartEdgeStyle.GetValueOrDefault());
                _endEdgeStyle = value;
                if (isAnotherEdgeChanged)
                    _startEdgeStyle = value;
                RaisePropertyChanged();
                if (isAnotherEdgeChanged)
                    RaisePropertyChanged(nameof(StartEdgeStyle));
            }
        }
    }
    #endregion

    #region FillPattern Property
    /// <summary>
    /// 選択肢リスト　ビットマップの内部アロケートに示したリソースが失われないように保持する
    /// </summary>
    public ObservableCollection<FillPatternDisplayObject> FillPatternList { get; } = new();

    /// <summary>
    /// 選択肢のID
    /// </summary>
    public int? FillPatternId
    {
        get => _fillPatternId;
        set
        {
            if (Equals(_fillPatternId, value))
                return;

            if (!_isUpdating && value is not null)
            {
                EditDrawProperty(property =>
                {
                    // Id -1 is the none entry built in InitFillPatternList and turns filling off
                    // with FillId 0; any other id selects pattern filling with that id, e.g. 3
                    // gives FillMethod.Pattern and FillId 3.
                    property.FillMethod = value.Value != -1 ? FillMethod.Pattern : FillMethod.None;
                    property.FillId = (uint)(value.Value != -1 ? value.Value : 0);
                });
                _fillPatternId = value;
                RaisePropertyChanged();
            }
        }
    }
    #endregion

    #region IsEnabled
    /// <summary>
    /// 塗りつぶしのパターンを変更できるかの可否
    /// </summary>
    public bool IsFillPatternEnabled => _isFillPatternEnabled;

    /// <summary>
    /// 始端や終端の線の追加や変更ができるかの可否
    /// </summary>
    public bool IsEdgeEnabled => _isEdgeEnabled;

    /// <summary>
    /// 表のセルを編集できるかの可否
    /// </summary>
    public bool IsCellEnabled => _isCellEnabled;
    #endregion

    #endregion

    #region Private Fields

    private readonly CompositeDisposable _disposables = [];
    private ILbxObjectHandler _lbxObjectHandler;
    private IUndoManager _undoManager;
    private PenStyle? _lineStyle = PenStyle.Solid;
    /// <summary>
    /// Set only around the blanket notification in UpdateProperties, so setters triggered by that
    /// refresh do not write values back.
    /// </summary>
    private bool _isUpdating;
    private int? _weight;
    private EdgeStyle? _startEdgeStyle;
    private EdgeStyle? _endEdgeStyle;
    private int? _fillPatternId;
    private bool _isFillPatternEnabled;
    private bool _isEdgeEnabled;
    private bool _isCellEnabled;

    /// <summary>
    /// 選択できるライン幅の値のリスト
    /// </summary>
    private static readonly int[] _weightList =
    {
        1,2,3,4,6,9,12,18,24
    };
    #endregion
    
    public DrawingProperty()
    {
        // Each width is converted for display by PenWidthDisplayObject; e.g. 6 shows as "1.5 pt"
        // and 12 as "3 pt".
        WeightList = new ObservableCollection<PenWidthDisplayObject>(_weightList.Select(w => new PenWidthDisplayObject(w)));
        // Only the PenStyle.Null entry carries text; the others name icon templates.
        LineStyleList = new ObservableCollection<LineStyleDisplayObject<PenStyle>>
        {
            new() { Style = PenStyle.Null, Text = Resource.ELblObjPnlShapeNone },
            new() { Style = PenStyle.Solid, Resource = "LineTypeSolidIconTemplate" },
            new() { Style = PenStyle.Dash, Resource = "LineTypeDashedIconTemplate" },
            new() { Style = PenStyle.Dot, Resource = "LineTypeDottedIconTemplate" },
            new() { Style = PenStyle.DashDot, Resource = "LineTypeDashDottedIconTemplate" },
            new() { Style = PenStyle.DashDotDot, Resource = "LineTypeTwoDotChainIconTemplate" },
        };
        // The start and end lists hold the same five styles in the same order and differ only in
        // their icon templates.
        StartEdgeStyleList = new ObservableCollection<LineStyleDisplayObject<EdgeStyle>>
        {
            new() { Style = EdgeStyle.Square, Resource = "LineStartNormalIconTemplate" },
            new() { Style = EdgeStyle.Round, Resource = "LineStartRoundedIconTemplate" },
            new() { Style = EdgeStyle.Arrow1, Resource = "LineStartArrowSmallIconTemplate" },
            new() { Style = EdgeStyle.Arrow2, Resource = "LineStartArrowMediumIconTemplate" },
            new() { Style = EdgeStyle.Arrow3, Resource = "LineStartArrowLargeIconTemplate" },
        };
        EndEdgeStyleList = new ObservableCollection<LineStyleDisplayObject<EdgeStyle>>
        {
            new() { Style = EdgeStyle.Square, Resource = "LineEndNormalIconTemplate" },
            new() { Style = EdgeStyle.Round, Resource = "LineEndRoundedIconTemplate" },
            new() { Style = EdgeStyle.Arrow1, Resource = "LineEndArrowSmallIconTemplate" },
            new() { Style = EdgeStyle.Arrow2, Resource = "LineEndArrowMediumIconTemplate" },
            new() { Style = EdgeStyle.Arrow3, Resource = "LineEndArrowLargeIconTemplate" }
        };
    }

    /// <summary>
    /// Edits take effect only after this is called, since EditObject returns early while no handler
    /// is set, and the fill pattern list is built here because it needs the handler's pattern
    /// count. The object and cell collections feed the same handler, and the unsubscription is
    /// queued in _disposables so Dispose detaches both.
    /// </summary>
    public void SubscribeSelectedObjectChanged(ILbxObjectHandler handler)
    {
        _lbxObjectHandler = handler;

        InitFillPatternList();
        _lbxObjectHandler.SelectedObjects.CollectionChanged += SelectedObjectChangedHandler;
        _lbxObjectHandler.SelectedCells.CollectionChanged += SelectedObjectChangedHandler;
        _disposables.Add(Disposable.Create(() =>
        {
            _lbxObjectHandler.SelectedObjects.CollectionChanged -= SelectedObjectChangedHandler;
            _lbxObjectHandler.SelectedCells.CollectionChanged -= SelectedObjectChangedHandler;
        }));
    }

    /// <summary>
    /// The undo manager is optional; EditObject calls it with a null-conditional, so without it
    /// edits register no undo point.
    /// </summary>
    public void SetUndoManager(IUndoManager undoManager)
    {
        _undoManager = undoManager;
    }

    /// <summary>
    /// Disposing removes the selection subscriptions added in SubscribeSelectedObjectChanged.
    /// </summary>
    public void Dispose()
    {
        _disposables.Dispose();
    }
    
    /// <summary>
    /// Table cells are checked first so a cell yields its own draw property; cable objects return
    /// null even if they also implement IPtObj, as does any object of neither kind, and callers
    /// drop those nulls.
    /// </summary>
    private static DrawProperty GetDrawPropertyFromObject(object obj)
    {
        if (obj is ITableCell cell)
            return cell.GetDrawProperty();
        if (obj is ICableObj)
            return null;
        return obj is IPtObj ptObj ? ptObj.GetDrawProperty() : null;
    }

    /// <summary>
    /// Reads the selection's draw values into the backing fields without writing to any object. An
    /// empty selection, or one with no readable draw property, returns early and leaves every
    /// field, flag and binding as it was.
    /// </summary>
    private void UpdateProperties(IEnumerable<object> objs)
    {
        var objsList = objs.ToList();
        if (objsList.Count == 0)
            return;

        var properties = objsList
            .Select(GetDrawPropertyFromObject)
            .Where(p => p is not null)
            .ToList();
        if (properties.Count == 0)
            return;

        // 共通の描画プロパティ
        _weight = properties.Select(p => p.PenWidth).GetDistinctValueOrNull();
        _lineStyle = properties.Select(p => p.PenStyle).GetDistinctValueOrNull();

        // 始端と終端のプロパティを複数オブジェクトから取得
        var polyObjs = objsList.Where(obj => obj is IPolyObj || (obj is ITableCell cell && cell.GetObject() is IPolyObj)).ToList();
        if (polyObjs.Any())
        {
            var edgeProperties = polyObjs
                .Select(GetDrawPropertyFromObject)
                .Where(p => p is not null)
                .ToList();
            _startEdgeStyle = edgeProperties.Select(p => p.ArrowBgn).GetDistinctValueOrNull();
            _endEdgeStyle = edgeProperties.Select(p => p.ArrowEnd).GetDistinctValueOrNull();
        }
        else
        {
            _startEdgeStyle = null;
            _endEdgeStyle = null;
        }
        
        // 塗りつぶしは始端と終端を持たない全オブジェクトを走査する
        var otherObjs = objsList.Where(obj => !(obj is IPolyObj || (obj is ITableCell cell && cell.GetObject() is IPolyObj))).ToList();
        if (otherObjs.Any())
        {
            var fillIds = otherObjs.Select(obj =>
            {
                var prop = GetDrawPropertyFromObject(obj);

                return prop is not null && prop.FillMethod == FillMethod.Pattern ? (int)prop.FillId : -1;
            }).ToList();
            _fillPatternId = fillIds.GetDistinctValueOrNull();
        }
        else
        {
           _fillPatternId = null;
        }

        // The flags follow the same poly split: fill editing needs at least one non-poly object
        // and edge editing at least one poly object, so a mixed selection enables both. Cell
        // editing turns on for any selected cell object or any entry in SelectedCells.
        _isFillPatternEnabled = objsList.Any(obj => obj is not IPolyObj && (obj is not ITableCell cell || cell.GetObject() is not IPolyObj));
        _isEdgeEnabled = objsList.Any(obj => obj is IPolyObj || (obj is ITableCell cell && cell.GetObject() is IPolyObj));
        _isCellEnabled = objsList.Any(obj => obj is ITableCell) || _lbxObjectHandler.SelectedCells.Count > 0;

        // RaisePropertyChanged(null) tells bindings that every property changed; the flag keeps
        // setters run by that refresh from editing the objects or registering undo points.
        _isUpdating = true;
        RaisePropertyChanged(null);
        _isUpdating = false;
    }

    /// <summary>
    /// When the sender enumerates as objects, the properties are rebuilt from that changed
    /// collection alone; a sender of any other type is ignored.
    /// </summary>
    private void SelectedObjectChangedHandler(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        if (sender is IEnumerable<object> enumerable)
            UpdateProperties(enumerable);
    }

    /// <summary>
    /// Returns whether the other end was changed too, which the setters use to mirror the other
    /// field and notify it. If either side is an arrow style, only the requested end is edited.
    /// </summary>
    private bool ChangeEdgeStyle(EdgeStyle edge, bool isStartEdge, EdgeStyle anotherEdge)
    {
        var anotherEdgeChangeRequest = false;
        EditDrawProperty(property =>
        {
            // 終始端ともに直線か角丸なら線の形が同じなので、同じ線の形にしたい場合は一緒に変更されるとする。
            if (edge is EdgeStyle.Square or EdgeStyle.Round && anotherEdge is EdgeStyle.Square or EdgeStyle.Round)
            {
                property.ArrowBgn = edge;
                property.ArrowEnd = edge;
                anotherEdgeChangeRequest = true;
                return;
            }
            
            if(isStartEdge)
                property.ArrowBgn = edge;
            else
                property.ArrowEnd = edge;
        });
        return anotherEdgeChangeRequest;
    }

    /// <summary>
    /// The none entry with id -1 comes first, followed by one rendered preview per pattern index;
    /// e.g. a PatternCount of 3 gives ids -1, 0, 1 and 2.
    /// </summary>
    private void InitFillPatternList()
    {
        // ハンドラーが未設定か、既に初期化済みなら処理をしない
        if (_lbxObjectHandler is null || FillPatternList.Count != 0)
            return;

        FillPatternList.Add(new FillPatternDisplayObject { Text = Resource.ELblObjPnlShapeNone, PatternId = -1 });
        for (var i = 0; i < _lbxObjectHandler.Lbx.PatternCount; i++)
        {
            var image = DrawPattern(i);
            FillPatternList.Add(new FillPatternDisplayObject { Image = image, PatternId = i });
        }
    }

    /// <summary>
    /// Renders the pattern into a 55 by 20 pixel bitmap at 96 dpi through a canvas on its device
    /// context, saves it as BMP into memory and passes that stream to SaveBitmapUtil to build the
    /// WPF image.
    /// </summary>
    private BitmapImage DrawPattern(int patternId)
    {
        using var bmp = new Bitmap(55, 20);
        bmp.SetResolution(96, 96);
        using var g = Graphics.FromImage(bmp);
        var canvas = PtCanvasFactory.Create();
        canvas.Attach(g.GetHdc());
        _lbxObjectHandler.Lbx.DrawPattern(canvas, new Rectangle(0, 0, 55, 20), patternId, false);
        canvas.Detach();
        g.ReleaseHdc();

        using var ms = new MemoryStream();
        bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);

        return SaveBitmapUtil.GenerateBitmapPreview(ms, Rotation.Rotate0, 0);
    }

    /// <summary>
    /// Reads, changes and writes back a DrawProperty for each target; IPtObj is tried before
    /// ITableCell, and targets of neither kind are skipped.
    /// </summary>
    private void EditDrawProperty(Action<DrawProperty> process)
    {
        EditObject(obj =>
        {
            DrawProperty drawProperty;
            if (obj is IPtObj plObj)
            {
                drawProperty = plObj.GetDrawProperty();
                process(drawProperty);
                plObj.SetDrawProperty(drawProperty);
                return;
            }

            if (obj is ITableCell cell)
            {
                drawProperty = cell.GetDrawProperty();
                process(drawProperty);
                cell.SetDrawProperty(drawProperty);
            }
        });
    }

    /// <summary>
    /// With cells selected, the targets are the cells when the first selected object is a table and
    /// SelectedObjsInTable otherwise; without cells they are the selected objects. With no handler
    /// or no targets nothing happens, so an empty edit registers no undo point.
    /// </summary>
    private void EditObject(Action<object> process)
    {
        if (_lbxObjectHandler is null)
            return;

        // ブロック範囲内のオブジェクトを取得。テーブルがあるなら表のオブジェクトを取得。
        IEnumerable<object> target;
        if (_lbxObjectHandler.SelectedCells.Count > 0)
        {
            target = _lbxObjectHandler.SelectedObjects[0] is ITableObj ? _lbxObjectHandler.SelectedCells.AsEnumerable<object>() : _lbxObjectHandler.SelectedObjsInTable;
        }
        else
        {
            target = _lbxObjectHandler.SelectedObjects;
        }
        if (!target.Any())
            return;

        // Undo に登録
        _undoManager?.RegisterUndoPoint();

        // 取得したオブジェクトの値を変更する
        foreach (var selectedObj in target)
        {
            // Each target is edited after the single undo point above, before the cell sizes are
            // recalculated.
            process(selectedObj);
        }

        // テーブルがあった場合セルのサイズが変更されるためテーブルのサイズを再計算する
        _lbxObjectHandler.UpdateCellObjsSize();

        // LBXの編集なので LBX をフォーカスする
        _lbxObjectHandler.FocusView();
        // プレビュー表示を更新させる
        _lbxObjectHandler.IsRerenderRequired.Value = true;
    }
}

/// <summary>
/// ラインの太さの総称型の表示用オブジェクト
/// </summary>
public class PenWidthDisplayObject
{
    public int Width { get; }
    public string Name { get; }
        
    /// <summary>
    /// Width is shown as width × 0.25 pt with a format chosen by divisibility: 12 gives 3 and "F0",
    /// so "3 pt"; 6 gives 1.5 and "F1", so "1.5 pt"; 9 gives 2.25 and "F2", so "2.25 pt". ToString
    /// uses the current culture, so the decimal separator follows it.
    /// </summary>
    public PenWidthDisplayObject(int width)
    {
        Width = width;
            
        var points = width * 0.25; // ラインの太さを pt に変換
        var format = width%2 == 0 ? (width%4 == 0 ? "F0" : "F1") : "F2"; // 4 の倍数なら整数、2 の倍数なら小数第1位、それ以外は小数第2位で pt を表示する。
        Name = $"{points.ToString(format)} pt";
    }

    public override string ToString() => Name;
}

/// <summary>
/// 塗りつぶしパターンの表示用オブジェクト
/// </summary>
public class FillPatternDisplayObject
{
    public BitmapImage Image { get; set; }
    public int PatternId { get; set; }
    public string Text { get; set; }

    /// <summary>
    /// Falls back to the pattern label followed by the id when Text is null; in InitFillPatternList
    /// only the none entry sets Text.
    /// </summary>
    public override string ToString()
        => Text ?? $"{Resource.ELblObjPnlShapePattern}{PatternId}";
}

/// <summary>
/// ラインスタイルの総称型の表示用オブジェクト
/// </summary>
/// <typeparam name="T"></typeparam>
public class LineStyleDisplayObject<T> : BindableBase where T : Enum
{
    private bool _visible = true;
        
    public string Resource { get; set; }
    public T Style { get; set; }
    public string Text { get; set; }

    public bool Visible
    {
        get => _visible;
        set
        {
            if (Equals(_visible, value))
                return;

            // SetProperty stores the value and raises PropertyChanged for Visible.
            SetProperty(ref _visible, value);
        }
    }

    /// <summary>
    /// Falls back to the enum name when Text is null; in the DrawingProperty constructor only the
    /// PenStyle.Null entry sets Text.
    /// </summary>
    public override string ToString() => Text ?? $"{Style}";
}
