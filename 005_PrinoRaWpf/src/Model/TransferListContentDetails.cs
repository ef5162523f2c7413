/*
 * One transfer target derived from a file, with an editable transfer name and a chosen key. Edits
 * are checked through delegates that the owner passes in: duplicateKeyChecker vetoes keys, and
 * updateFileCountHandler runs after a key is accepted. Rejected edits still raise change
 * notifications so that bound controls show the stored value again.
 */
using Prism.Commands;
using Prism.Mvvm;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Utils;
using System;
using System.IO;

namespace PrinoRa.Wpf.Model
{
    public class TransferListContentDetails : BindableBase
    {
        private string _transferName;
        private string _lastLostFocusTransferName;
        private string _selectedKey;
        private readonly Func<string, bool, bool> _duplicateKeyChecker;
        private readonly Action _updateFileCountHandler;

        public string TransferName
        {
            get => _transferName;
            set
            {
                // Equal or invalid names return without notifying.
                if (_transferName == value || TransferFileUtil.IsInvalidTransferName(value))
                {
                    return;
                }
                // A name that is too long is dropped, but the notification below still pushes the
                // stored name back to the view.
                if (TransferFileUtil.GetTransferNameLength(value) <= TransferFileUtil.TransferNameMaxLength)
                {
                    _transferName = value;
                }
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Each read creates a new command instance.
        /// </summary>
        public DelegateCommand LostFocusCommand => new(OnLostFocus);

        private void OnLostFocus()
        {
            // A blank name is replaced by the last name accepted on losing focus; otherwise the
            // current name becomes that fallback.
            if (string.IsNullOrWhiteSpace(TransferName))
            {
                _transferName = _lastLostFocusTransferName;
                RaisePropertyChanged(nameof(TransferName));
                return;
            }
            _lastLostFocusTransferName = TransferName;
        }

        public string Size { get; }
        public string Date { get; }
        public string Type { get; }
        public string Location { get; }
        public string[] KeyList { get; }
        public bool IsLbx { get; }
        public string SelectedKey
        {
            get => _selectedKey;
            set
            {
                if (_selectedKey == value) return;
                // The checker gets the key and whether the file is .lbx. A true result means the
                // key is taken, and the stored key stays.
                if (!_duplicateKeyChecker(value, IsLbx))
                {
                    _selectedKey = value;
                    _updateFileCountHandler();
                }
                RaisePropertyChanged();
            }
        }

        public TransferListContentDetails(
            string fileName,
            string transferName,
            string location,
            string[] keyList,
            string selectedKey,
            Func<string, bool, bool> duplicateKeyChecker,
            Action updateFileCountHandler)
        {
            // Set through the property, so an invalid or too-long initial name leaves the name
            // null.
            TransferName = transferName;
            _lastLostFocusTransferName = transferName;
            FileInfo fileInfo = File.Exists(fileName) ? new FileInfo(fileName) : null;
            // Size and date are empty text when the file does not exist.
            Size = fileInfo == null ? "" : Math.Ceiling(fileInfo.Length / 1024.0) + "KB";
            Date = fileInfo?.LastWriteTime.ToString() ?? "";
            string pd3Type = Path.GetExtension(fileName).ToLower();
            IsLbx = pd3Type == ".lbx";
            Type = pd3Type switch
            {
                ".lbx" => Resource.DlgTransferTypeLayout,
                ".csv" => Resource.DlgTransferTypeDatabase,
                ".bmp" => Resource.DlgTransferTypeImage,
                _ => ""
            };
            Location = location;
            KeyList = keyList;
            _duplicateKeyChecker = duplicateKeyChecker;
            _updateFileCountHandler = updateFileCountHandler;
            // Assigned last because the setter calls both delegates. A null key equals the null
            // field and skips them.
            SelectedKey = selectedKey;
        }
    }
}
