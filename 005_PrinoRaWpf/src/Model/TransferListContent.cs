/*
 * Row for one file queued for transfer. It holds the file's detail rows, a remove command and a
 * warning built from InvalidTransferSetting flags. The file name's extension decides which kind of
 * file the row reports itself as.
 */
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Utils;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.IO;

namespace PrinoRa.Wpf.Model
{
    public class TransferListContent : BindableBase
    {
        private bool _isSelected;
        private readonly InvalidTransferSetting _invalidSettings;
        public string SourceFilePath { get; }

        public string FileName { get; }

        public TransferListContentDetails[] TransferListContentDetails { get; }

        public DelegateCommand RemoveCommand { get; }

        public bool IsShowTransferWarning { get; private set; }

        /// <summary>
        /// Rebuilt on each read as the base message plus one "- " line per set flag. JOINTFIELD
        /// together with DATETIMEHALFWIDTH adds two lines, in this fixed order.
        /// </summary>
        public string TransferWarningMessage
        {
            get
            {
                var text = Resource.DlgTransferWarningMessage;
                if (_invalidSettings.HasFlag(InvalidTransferSetting.JOINTFIELD))
                    text += "\n- " + Resource.DlgTransferWarningMessageJointField;
                if (_invalidSettings.HasFlag(InvalidTransferSetting.DATETIMEVALUE))
                    text += "\n- " + Resource.DlgTransferWarningMessageAddSub.Replace("%d", "1000");
                if (_invalidSettings.HasFlag(InvalidTransferSetting.DATETIMEDBFIELD))
                    text += "\n- " + Resource.DlgTransferWarningMessageDateTimeDBAddSub;
                if (_invalidSettings.HasFlag(InvalidTransferSetting.DATETIMEHALFWIDTH))
                    text += "\n- " + Resource.DlgTransferWarningMessageDateTimeHalfWidthNum;
                return text;
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Assigning the current value raises no notification.
                if (_isSelected == value) return;
                _isSelected = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The extension is lower-cased first, so "LIST.CSV" counts as CSV.
        /// </summary>
        public bool IsCsv { get => Path.GetExtension(FileName).ToLower() == ".csv"; }
        public bool IsLbx { get => Path.GetExtension(FileName).ToLower() == ".lbx"; }
        public bool IsLbxs { get => Path.GetExtension(FileName).ToLower() == ".lbxs"; }
        public bool IsBmp { get => Path.GetExtension(FileName).ToLower() == ".bmp"; }

        public TransferListContent(string filePath, InvalidTransferSetting invalidSettings, Action<TransferListContent> removeAction, params TransferListContentDetails[] contentDetail)
        {
            SourceFilePath = filePath;
            FileName = Path.GetFileName(filePath);
            // The array passed in is stored as it is, not copied.
            TransferListContentDetails = contentDetail;
            RemoveCommand = new DelegateCommand(() =>
            {
                removeAction?.Invoke(this);
            });
            // This runs before the flags are stored; false equals the field's default, so nothing
            // is raised here.
            IsSelected = false;
            _invalidSettings = invalidSettings;
            // Any set flag shows the warning.
            IsShowTransferWarning = invalidSettings != 0;
        }
    }
}
