/*
 * Backs a sheet list where the user adds, duplicates, deletes, renames and drag-reorders sheets,
 * with sheet changes applied through the handler received in OnNavigatedTo. The handler's
 * SheetNames collection is the source: its change event rebuilds the local SheetNames as display
 * objects on the dispatcher. SelectedSheetIndex is tied to the handler's current sheet index in
 * both directions. Renames flow from a display object's Name setter into ChangeName, which
 * validates the name and writes it to the handler. Add, duplicate and rename call EndEdit first,
 * so a pending rename state is left before the change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LbxViewBase.Wpf.Models;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using Resx = PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Services;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Point = System.Windows.Point;

namespace PrinoRa.Wpf.ViewModels;

public class SheetSettingViewModel : BindableBase, INavigationAware
{
    /// <summary>
    /// Assigned only in OnNavigatedTo, and the commands and handlers below use it, so navigation
    /// must happen first.
    /// </summary>
    private LbxViewBase.Wpf.Models.ILbxObjectHandler _lbxObjectHandler;
    private readonly IWindowService _windowService;
    /// <summary>
    /// Mouse-down position; MouseMove compares against it to decide when a drag starts.
    /// </summary>
    private Point _startDragPoint;
    private const int MaxSheetCount = 16;
    public const int MaxLengthForSheetName = 32;

    public ReactiveProperty<int> SelectedSheetIndex { get; private set; }
    public DelegateCommand AddSheetCommand { get; }
    public DelegateCommand DuplicateSheetCommand { get; }
    public DelegateCommand DeleteSheetCommand { get; }
    public DelegateCommand RenameSheetCommand { get; }
    public DelegateCommand<MouseEventArgs> MouseDoubleClickCommand { get; }
    public DelegateCommand<MouseEventArgs> MouseDownCommand { get; }
    public DelegateCommand<MouseEventArgs> MouseMoveCommand { get; }
    public DelegateCommand<DragEventArgs> DropCommand { get; }

    public ObservableCollection<SheetNameDisplayObject> SheetNames { get; private set; } = [];

    private readonly CompositeDisposable _disposables = [];

    public SheetSettingViewModel(IWindowService windowService)
    {
        _windowService = windowService;
        // The predicate is re-queried when SheetNames_CollectionChanged raises CanExecuteChanged,
        // so at 16 sheets the command turns off after the rebuild.
        AddSheetCommand = new DelegateCommand(() =>
        {
            EndEdit();
            _lbxObjectHandler.AddSheet();
        }, () => SheetNames.Count < MaxSheetCount);

        DuplicateSheetCommand = new DelegateCommand(() =>
        {
            EndEdit();
            _lbxObjectHandler.DuplicateSheet();
        }, () => SheetNames.Count < MaxSheetCount);

        // Deletion waits for confirmation in the dialog, and is disabled while one sheet remains,
        // so this command never empties the list.
        DeleteSheetCommand = new DelegateCommand(() =>
        {
            _windowService.ShowDeleteSheetDialog(result =>
            {
                if (result == ButtonResult.OK)
                {
                    _lbxObjectHandler.DeleteSheet();
                }
            });
        }, () => SheetNames.Count > 1);

        // An index outside the list yields null, and nothing happens.
        RenameSheetCommand = new DelegateCommand(() =>
        {
            var current = SheetNames.ElementAtOrDefault(SelectedSheetIndex.Value);
            if (current == null) return;
            EndEdit();
            current.IsEditing = true;
        });

        MouseDoubleClickCommand = new DelegateCommand<MouseEventArgs>((e) =>
        {
            e.Handled = true;
            RenameSheetCommand.Execute();
        });

        MouseDownCommand = new DelegateCommand<MouseEventArgs>(MouseDown);
        MouseMoveCommand = new DelegateCommand<MouseEventArgs>(MouseMove);
        DropCommand = new DelegateCommand<DragEventArgs>(Drop);
    }

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        // The handler must arrive under this parameter key; each name is wrapped so that edits
        // call back into ChangeName.
        _lbxObjectHandler = navigationContext.Parameters["LbxObjectHandler"] as LbxViewBase.Wpf.Models.ILbxObjectHandler;
        SheetNames.Clear();
        SheetNames.AddRange(_lbxObjectHandler.SheetNames.Select((sheet) => new SheetNameDisplayObject(sheet, ChangeName)));

        // Replaying the latest value on subscribe makes the subscription below run at once with
        // the current index.
        SelectedSheetIndex = _lbxObjectHandler
            .ObserveProperty(x => x.CurrentLayoutSheetIndex, isPushCurrentValueAtFirst: true)
            .ToReactiveProperty(_lbxObjectHandler.CurrentLayoutSheetIndex, ReactivePropertyMode.RaiseLatestValueOnSubscribe)
            .AddTo(_disposables);

        // Each selection change ends a pending rename and writes the index back to the handler.
        SelectedSheetIndex
            .Subscribe(x =>
            {
                EndEdit();
                _lbxObjectHandler.CurrentLayoutSheetIndex = x;
            }).AddTo(_disposables);

        _lbxObjectHandler.SheetNames.CollectionChanged += SheetNames_CollectionChanged;
        _disposables.Add(Disposable.Create(() =>
        {
            _lbxObjectHandler.SheetNames.CollectionChanged -= SheetNames_CollectionChanged;
        }));
        // A new SelectedSheetIndex object is created on each navigation, so the view is told to
        // rebind.
        RaisePropertyChanged(nameof(SelectedSheetIndex));
    }

    /// <summary>
    /// Returning false keeps the old name. Focus goes back to the view on the dispatcher whatever
    /// the outcome.
    /// </summary>
    private bool ChangeName(string name)
    {
        _ = Application.Current.Dispatcher.BeginInvoke(() =>
        {
            _lbxObjectHandler.FocusView();
        });

        if (string.IsNullOrEmpty(name))
        {
            return false;
        }

        // Rejects names containing a slash, backslash, colon, exclamation mark or period.
        if (Regex.IsMatch(name, @"[/\\:!\.]"))
        {
            return false;
        }

        // A 40-character name is cut to its first 32 characters; if that shortened name already
        // exists, it is rejected without the dialog below.
        var sanitizedName = name.Length > MaxLengthForSheetName ? name.Substring(0, MaxLengthForSheetName) : name;
        if (name.Length > MaxLengthForSheetName &&
            _lbxObjectHandler.SheetNames.Contains(sanitizedName))
        {
            return false;
        }

        // Keeping the current sheet's own name passes. A clash with another sheet shows an error
        // and reopens the editor, both deferred to the dispatcher.
        if (sanitizedName != _lbxObjectHandler.CurrentLayoutSheetName &&
            _lbxObjectHandler.SheetNames.Contains(sanitizedName))
        {
            _ = Application.Current.Dispatcher.BeginInvoke(() =>
            {
                _windowService.ShowSimpleErrorDialog(Resx.Resource.MsgSameSheetNameExist);
                RenameSheetCommand.Execute();
            });
            return false;
        }

        _lbxObjectHandler.CurrentLayoutSheetName = sanitizedName;
        return true;
    }

    private void SheetNames_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // The whole display list is rebuilt rather than patched.
        _ = Application.Current.Dispatcher.BeginInvoke(() =>
        {
            SheetNames.Clear();
            SheetNames.AddRange(_lbxObjectHandler.SheetNames.Select((sheet) => new SheetNameDisplayObject(sheet, ChangeName)));
            AddSheetCommand.RaiseCanExecuteChanged();
            DeleteSheetCommand.RaiseCanExecuteChanged();
            DuplicateSheetCommand.RaiseCanExecuteChanged();
            // Clearing the bound list can push a different selection through the binding, so the
            // handler's index is written back.
            SelectedSheetIndex.Value = _lbxObjectHandler.CurrentLayoutSheetIndex;
        });
    }

    private void MouseDown(MouseEventArgs e)
    {
        if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
        {
            e.Handled = true;
            return;
        }
        _startDragPoint = e.GetPosition(e.Source as FrameworkElement);
    }

    private void MouseMove(MouseEventArgs e)
    {
        // No drag while there is no selected row or it is being renamed, so moves inside the edit
        // box don't reorder.
        var selectedItem = SheetNames.ElementAtOrDefault(SelectedSheetIndex.Value);

        if (selectedItem == null || selectedItem.IsEditing)
        {
            return;
        }

        if (Mouse.LeftButton == MouseButtonState.Pressed &&
            e.Source is ListBox list &&
            list.ContainerFromElement(e.OriginalSource as FrameworkElement) is ListBoxItem item)
        {
            var diff = e.GetPosition(list) - _startDragPoint;
            if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
            {
                // The ListBoxItem itself is the drag data, which Drop reads back by type.
                DragDrop.DoDragDrop(item, item, DragDropEffects.Move);
                e.Handled = true;
            }
        }
    }

    private void Drop(DragEventArgs e)
    {
        if (e.Data.GetData(typeof(ListBoxItem)) is ListBoxItem itemSrc)
        {
            var itemSrcModel = itemSrc.Content as SheetNameDisplayObject;
            var indexOld = SheetNames.IndexOf(itemSrcModel);
            var indexNew = indexOld;
            if (e.Source is ListBox list)
            {
                if (list.ContainerFromElement(e.OriginalSource as FrameworkElement) is ListBoxItem itemTarget)
                {
                    var itemTargetModel = itemTarget.Content as SheetNameDisplayObject;
                    indexNew = SheetNames.IndexOf(itemTargetModel);
                }
            }
            else if (e.Source is ScrollViewer)
            {
                // Drops on the scroll viewer go to the front; drops on any other element go to the
                // end.
                indexNew = 0;
            }
            else
            {
                indexNew = SheetNames.Count;
            }

            // Accounts for the dragged item leaving its old slot: dragging index 1 onto index 3
            // gives 2, and with 4 sheets a drop at the end gives 4, then 3.
            if (indexNew > indexOld) indexNew--;
            if (indexNew != indexOld)
            {
                _lbxObjectHandler.MoveSheetTo(indexNew);
            }
        }
    }

    /// <summary>
    /// If the handler is in the rename state, it returns to the sheet setting state and calls
    /// SetModified(false).
    /// </summary>
    private void EndEdit()
    {
        if (_lbxObjectHandler.CurrentState == ILbxObjectHandler.State.Rename)
        {
            _lbxObjectHandler.CurrentState = ILbxObjectHandler.State.SheetSetting;
            _lbxObjectHandler.SetModified(false);
        }
    }
}

public class SheetNameDisplayObject : BindableBase
{
    private readonly Func<string, bool> _changeName;
    private string _name;
    private bool _isEditing;
    public SheetNameDisplayObject(string name, Func<string, bool> changeName)
    {
        _changeName = changeName;
        _name = name;
    }

    public string Name
    {
        get => _name;
        // The value is stored only if the callback accepts it. Editing always ends and the change
        // is raised, so on rejection the view rereads the previous name.
        set
        {
            if (_changeName(value))
            {
                _name = value;
            }
            IsEditing = false;
            RaisePropertyChanged(nameof(Name));
        }
    }

    public bool IsEditing
    {
        get => _isEditing;
        set => SetProperty(ref _isEditing, value);
    }

    public override string ToString() => Name;
}
