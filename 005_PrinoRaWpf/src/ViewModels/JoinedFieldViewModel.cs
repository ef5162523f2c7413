/*
 * Lets the user define or edit a joined field, a text pattern built against the current sheet of a
 * table source. Column names can be typed, clicked in or dragged from the DataGrid headers, where
 * they are wrapped in square brackets, and control codes can be picked from a list as their
 * visible-string form; clicks and picked codes reach the view through TextAdded as text to insert.
 * Each text change recomputes the preview from the original table and re-evaluates OK, which is
 * enabled once at least one column reference is extracted from the text. On OK a valid,
 * non-duplicate pattern is added to, or replaces an entry in, the MergeFieldProperty, with line
 * breaks stored as a literal \n.
 */
using LbxViewBase.Wpf.Models;
using LbxViewBase.Wpf.Util;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Services;
using System.Collections.ObjectModel;
using System.Data;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System.Linq.Expressions;
using Point = System.Windows.Point;

namespace PrinoRa.Wpf.ViewModels
{
    /// <summary>
    /// ユーザ定義の結合フィールドを定義する
    /// </summary>
    public class JoinedFieldViewModel : BindableBase, IDialogAware
    {
        public string Title => Resource.DlgJntFldTitle;

        public ReactiveProperty<DataTable> DatabaseSource { get; }

        public ReactiveProperty<string> JoinedFieldData { get; }

        public ObservableCollectionExtended<string> JoinedFieldPreview { get; }

        public DelegateCommand<MouseEventArgs> PreviewMouseMoveCommand { get; }
        public DelegateCommand<MouseEventArgs> PreviewMouseDownCommand { get; }
        public DelegateCommand<MouseEventArgs> PreviewMouseUpCommand { get; }
        public DelegateCommand<DragEventArgs> FieldDropCommand { get; }
        public DelegateCommand CancelCommand { get; }
        public DelegateCommand OKCommand { get; }

        public ObservableCollection<BarcodeControlCode> ControlCodes { get; }
        public DelegateCommand<object> ControlCodeCommand { get; }

        /// <summary>
        /// Raised with text for the view to insert into the pattern box.
        /// </summary>
        public event EventHandler<TextChangedEventArgs>? TextAdded;


        /// <summary>
        /// Storage form of the pattern: each real line break becomes the two characters \n, so A, a
        /// newline and B become A\nB; OnDialogOpened performs the reverse.
        /// </summary>
        private string JoinedFieldName => JoinedFieldData.Value.Replace(Environment.NewLine, @"\n");

        public JoinedFieldViewModel(
            IWindowService launcher,
            OptionModel optionModel)
        {
            _databaseOption = optionModel.OptionData.Database;
            DatabaseSource = new ReactiveProperty<DataTable>().AddTo(_disposables);
            JoinedFieldData = new ReactiveProperty<string>(string.Empty).AddTo(_disposables);
            JoinedFieldPreview = new ObservableCollectionExtended<string>();

            CancelCommand = new DelegateCommand(() =>
            {
                RequestClose.Invoke(new DialogResult(ButtonResult.Cancel));
            });
            
            // Text equal to the name passed in closes with OK and no change; a pattern already
            // defined is rejected with an error; otherwise a non-empty original name is replaced,
            // or, for a new field with an empty name, the pattern is added.
            OKCommand = new DelegateCommand(() =>
            {

                // Validation runs against the original table's columns, not against the display
                // copy whose column names were converted.
                if (JoinedFieldUtil.IsValidJoinedFieldPattern(JoinedFieldData.Value, _originalDataTable.Columns))
                {
                    if (_fieldName == JoinedFieldData.Value)
                    {
                        RequestClose.Invoke(new DialogResult(ButtonResult.OK));

                        return;
                    }
                    if (_mergeFieldProperty.ContainsJoinedField(JoinedFieldData.Value))
                    {
                        launcher.ShowSimpleErrorDialog(Resource.MsgDefineSameJoinedField);
                        return;
                    }

                    if (!string.IsNullOrEmpty(_fieldName))
                    {
                        _mergeFieldProperty.ReplaceJoinedField(_fieldName, JoinedFieldName);
                    }
                    else
                    {
                        _mergeFieldProperty.AddJoinedField(JoinedFieldName);
                    }

                    RequestClose.Invoke(new DialogResult(ButtonResult.OK));
                }
                else
                {
                    launcher.ShowSimpleErrorDialog(Resource.MsgDefineInvalidJoinedField);
                }
            },
            () =>
            {
                // 未入力時以外にも目的のパターンに合致しているか判定する
                var columns = JoinedFieldUtil.ExtractJoinedFieldColumns(JoinedFieldData.Value);
                // Enabled only when at least one column is extracted from the text; nothing here
                // watches JoinedFieldData, so TextBox_TextChanged must call
                // RaiseCanExecuteChanged.
                return columns.Any();
            });

            PreviewMouseMoveCommand = new DelegateCommand<MouseEventArgs>(PreviewMouseMove);
            PreviewMouseDownCommand = new DelegateCommand<MouseEventArgs>(PreviewMouseDown);
            PreviewMouseUpCommand = new DelegateCommand<MouseEventArgs>(PreviewMouseUp);

            ControlCodes = new ObservableCollection<BarcodeControlCode>(ControlCodeConverter.AllControlCodes);
            // A selected control code is sent to the view as its visible-string form rather than
            // as the raw code.
            ControlCodeCommand = new DelegateCommand<object>(x =>
            {
                if (x is BarcodeControlCode controlCode)
                {
                    var visibleString = ControlCodeConverter.ConvertToVisibleString(controlCode);
                    TextAdded?.Invoke(this, new TextChangedEventArgs(visibleString));
                }
            });
        }

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // Reads the MergeFieldProperty, TableSourceLoader and fieldName parameters; fieldName
            // must not be null, since Replace is called on it below.
            _mergeFieldProperty = parameters.GetValue<MergeFieldProperty>("MergeFieldProperty");
            var tableSourceLoader = parameters.GetValue<TableSourceLoader>("TableSourceLoader");
            _originalDataTable = tableSourceLoader.GetDataSource(tableSourceLoader.CurrentSheetName);
            // The grid shows a copy with converted column names, while _originalDataTable is kept
            // for validation and the preview.
            DatabaseSource.Value = DatabaseConverter.CreateColumnNameConvertedDataTable(_originalDataTable);
            _fieldName = parameters.GetValue<string>("fieldName");
            // Turns stored \n sequences back into line breaks for editing, so A\nB shows as two
            // lines.
            JoinedFieldData.Value = _fieldName.Replace(@"\n", Environment.NewLine);
        }

        public event Action<IDialogResult>? RequestClose;

        private readonly Database _databaseOption;
        private DataTable _originalDataTable;
        private MergeFieldProperty _mergeFieldProperty;
        private Point _startDragPoint;
        private string _fieldName;

        private readonly CompositeDisposable _disposables = new();

        private void PreviewMouseUp(MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Released)
            {
                if (e.OriginalSource is DataGridColumnHeader header)
                {
                    // A click, with the left button released over a header, inserts the column
                    // name in brackets; a header reading Price gives [Price].
                    TextAdded?.Invoke(null, new TextChangedEventArgs($"[{header.Content}]"));
                }
            }
        }

        private void PreviewMouseDown(MouseEventArgs e)
        {
            // Start point, relative to the window, from which PreviewMouseMove measures the drag
            // distance.
            _startDragPoint = e.GetPosition(null);
        }

        private void PreviewMouseMove(MouseEventArgs e)
        {
            // Checks the live Mouse state rather than the button state carried by the event.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                if (e.OriginalSource is DataGridColumnHeader header)
                {
                    var pos = e.GetPosition(null);

                    // A drag starts only past the system threshold on either axis; with a
                    // horizontal threshold of 4, a press at x=10 and a move to x=15 give 5 > 4, so
                    // the drag begins.
                    if (Math.Abs(pos.X - _startDragPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                          Math.Abs(pos.Y - _startDragPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
                    {
                        DragDrop.DoDragDrop(header,  $"[{header.Content}]", DragDropEffects.Move);
                        // Marks the move as handled so the grid does not process it further.
                        e.Handled = true;
                    }
                }
            }
        }


        /// <summary>
        /// Formats each cell value by the database option's data type, time type and
        /// number-separator setting, for use in the preview.
        /// </summary>
        private string FormatData(object value)
        {
            return DatabaseConverter.FormatData(
                value,
                _databaseOption.DataType,
                _databaseOption.TimeType,
                _databaseOption.IsNumberSeparator);
        }

        /// <summary>
        /// 指定した結合フィールドのプレビューを取得する
        /// </summary>
        public void TextBox_TextChanged()
        {
            // Replaces the previous preview entries with ones computed from the current text
            // against the original table.
            JoinedFieldPreview.ClearAndAddRange(
                JoinedFieldUtil.GetJoinedFieldPreview(
                    JoinedFieldData.Value,
                    _originalDataTable,
                    FormatData));

            OKCommand.RaiseCanExecuteChanged();
        }
        /// <summary>
        /// Carries the text the view should insert, for both header clicks and control codes.
        /// </summary>
        public class TextChangedEventArgs : EventArgs
        {
            public string AddedString { get; }

            public TextChangedEventArgs(string addedString)
            {
                AddedString = addedString;
            }
        }
    }
}
