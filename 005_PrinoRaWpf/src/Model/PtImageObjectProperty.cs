/*
 * Exposes the image settings of the selected bitmap objects for binding and writes edits back to
 * them. A change in either the canvas selection or the table selection re-reads the properties
 * when exactly one bitmap is selected. Setting ImagePath, Brightness or Contrast applies the value
 * to every selected bitmap through EditImageObject, which registers an undo point and requests a
 * rerender. ParameterChanging brackets a continuous adjustment: it opens a potential undo point at
 * the start and resolves it at the end, and brightness and contrast steps in between register no
 * undo point of their own.
 */
using LibLbx;
using Microsoft.Win32;
using LbxViewBase.Wpf.Models;
using Prism.Mvvm;
using PrinoRa.Wpf.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Reactive.Disposables;

namespace PrinoRa.Wpf.Model;

public class PtImageObjectProperty : BindableBase, IDisposable
{
    public string? ImageName
    {
        get => _imageName;
        set
        {
            if (Equals(_imageName, value))
                return;
            SetProperty(ref _imageName, value);
        }
    }

    public string? ImagePath
    {
        get => _imagePath;
        set
        {
            if (Equals(_imagePath, value))
                return;
            ChangeImagePath(value);
            SetProperty(ref _imagePath, value);
        }
    }

    public int Brightness
    {
        get => _brightness;
        set
        {
            if (Equals(_brightness, value))
                return;
            ChangeBrightness(value);
            SetProperty(ref _brightness, value);
        }
    }

    public int Contrast
    {
        get => _contrast;
        set
        {
            if (Equals(_contrast, value))
                return;
            ChangeContrast(value);
            SetProperty(ref _contrast, value);
        }
    }

    public bool IsBitmap => _isBitmap;

    /// <summary>
    /// Setting this to true creates a potential undo point, and setting it back to false resolves
    /// it. While it is true, EditImageProperty runs its edits inside
    /// IgnoringRegisterUndoPointAction, so a drag over many values does not leave one undo step per
    /// value. ImagePath changes do not go through this path.
    /// </summary>
    public bool ParameterChanging
    {
        get => _parameterChanging;
        set
        {
            if (Equals(_parameterChanging, value))
                return;
            _parameterChanging = value;
            if (value)
                _undoManager?.CreatePotentialUndoPoint();
            else
                _undoManager?.ResolvePotentialUndoPoint();
        }
    }

    private bool _parameterChanging;

    public PtImageObjectProperty(LbxViewBase.Wpf.Services.IHeavyProcessService heavyProcess)
    {
        this._heavyProcess = heavyProcess;
    }

    private readonly CompositeDisposable _disposables = new();

    /// <summary>
    /// This reads the selection from the handler rather than from the sender, so the result is the
    /// same whichever of the two collections raised the event.
    /// </summary>
    private void SelectedObjectChangedHandler(object sender, NotifyCollectionChangedEventArgs e)
    {
        var matchBitmaps = ExtractPtImageObject(_lbxObjectHandler.GetSelectedPtObjs());

        if (matchBitmaps.Count == 1)
        {
            var imageObj = matchBitmaps[0];
            UpdateProperties(imageObj);
        }
    }

    public void SubscribeSelectedObjectChanged(ILbxObjectHandler handler)
    {
        _lbxObjectHandler = handler;
        handler.SelectedObjects.CollectionChanged += SelectedObjectChangedHandler;
        handler.SelectedObjsInTable.CollectionChanged += SelectedObjectChangedHandler;

        _disposables.Add(
            Disposable.Create(() =>
            {
                handler.SelectedObjects.CollectionChanged -= SelectedObjectChangedHandler;
                handler.SelectedObjsInTable.CollectionChanged -= SelectedObjectChangedHandler;
            })
        );
    }

    public void SetUndoManager(LbxViewBase.Wpf.Models.IUndoManager undoManager)
    {
        _undoManager = undoManager;
    }

    /// <summary>
    /// The callback assigns ImagePath, so choosing a file runs ChangeImagePath through the setter.
    /// A null property name then announces every property as changed.
    /// </summary>
    public void ChangeImage()
    {
        FileUtil.SelectImageFile(filename => { return ImagePath = filename; });
        RaisePropertyChanged(null);
    }

    private List<IBitmapObj> ExtractPtImageObject(IList<IPtObj> collection) => collection.OfType<IBitmapObj>().ToList();

    /// <summary>
    /// Backing fields are written directly so the setters' Change methods do not write the values
    /// back to the object. The name is the file part of the path, so a\b\logo.png gives logo.png.
    /// </summary>
    private void UpdateProperties(IBitmapObj imageObj)
    {
        _brightness = imageObj.GetBitmapProperty().Brightness;
        _contrast = imageObj.GetBitmapProperty().Contrast;
        _isBitmap = (imageObj.InternalDataType == BitmapObjInternalDataType.Bitmap);
        _imagePath = imageObj.GetBitmapProperty().ImageName;
        _imageName = Path.GetFileName(_imagePath);

        RaisePropertyChanged(null);
    }

    /// <summary>
    /// This does nothing until SubscribeSelectedObjectChanged has supplied a handler. One undo
    /// point covers the edit of all selected bitmaps, and one rerender is requested afterwards.
    /// </summary>
    private void EditImageObject(System.Action<IBitmapObj> process)
    {
        if (_lbxObjectHandler is null)
            return;
        _undoManager?.RegisterUndoPoint();
        ExtractPtImageObject(_lbxObjectHandler.GetSelectedPtObjs()).ForEach(
            obj => process(obj)
        );

        _lbxObjectHandler.SetModified(false);
        _lbxObjectHandler.IsRerenderRequired.Value = true;
    }

    /// <summary>
    /// Each object's property is read, changed by process, and written back. A change is therefore
    /// lost unless SetBitmapProperty is called.
    /// </summary>
    private void EditImageProperty(System.Action<BitmapProperty> process)
    {
        void ProceedProcess() => EditImageObject(obj =>
        {
            var bitmapProperty = obj.GetBitmapProperty();
            process(bitmapProperty);
            obj.SetBitmapProperty(bitmapProperty);
        });

        if (ParameterChanging && _undoManager is not null)
            _undoManager.IgnoringRegisterUndoPointAction(ProceedProcess);
        else
            ProceedProcess();
    }


    private void ChangeImagePath(string? imagePath)
    {
        EditImageObject(imageObj =>
        {
            // A path that does not exist leaves that object untouched, and no error is raised.
            if (!File.Exists(imagePath)) return;
            _heavyProcess.DoHeavyProcess(() =>
            {
                using var bitmap = new Bitmap(imagePath);
                // The image data is taken from the file's raw bytes, while the Bitmap is used only
                // for its pixel size.
                using var ms = new MemoryStream(File.ReadAllBytes(imagePath));
                var property = imageObj.GetBitmapProperty();
                property.ImageData = ms;
                property.ImageName = imagePath;
                var ratio = (double)bitmap.Size.Height / bitmap.Size.Width;

                var objProperty = imageObj.GetPosProperty();

                var original = imageObj.Position;
                // The object keeps its location but takes the image's pixel size. For example, an
                // object at (10,20) sized 100×50, given a 300×200 image, first gets Pos
                // (10,20,300,200), and then the original rectangle is handed to
                // PtObjectUtil.SetPtObjRect.
                var result = new Rectangle(original.Location,
                    new Size(bitmap.Size.Width, bitmap.Size.Height));


                objProperty.Pos = result;
                imageObj.SetPosProperty(objProperty);
                {
                    var imageObj2 = imageObj as IPtObj;
                    LbxViewBase.Wpf.Util.PtObjectUtil.SetPtObjRect(ref imageObj2, original);
                };
                imageObj.SetBitmapProperty(property);
                // Brightness, contrast, path and name are re-read from the object just edited, and
                // the change is announced.
                UpdateProperties(imageObj);
            });
        });
    }

    private void ChangeBrightness(int brightness)
    {
        EditImageProperty(p => p.Brightness = brightness);
    }

    private void ChangeContrast(int contrast)
    {
        EditImageProperty((p => p.Contrast = contrast));
    }

    public void Dispose()
    {
        _disposables.Dispose();
    }

    /// <summary>
    /// This stays null until SubscribeSelectedObjectChanged is called, and every edit path checks
    /// for that first.
    /// </summary>
    private ILbxObjectHandler? _lbxObjectHandler = null;
    private LbxViewBase.Wpf.Models.IUndoManager? _undoManager = null;
    private readonly LbxViewBase.Wpf.Services.IHeavyProcessService _heavyProcess;
    private string? _imageName;
    private string? _imagePath;
    private int _brightness;
    private int _contrast;
    private bool _isBitmap;
}
