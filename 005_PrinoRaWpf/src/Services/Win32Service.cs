/*
 * Wraps the Win32 open and save file dialogs and the Windows Forms folder picker, handing chosen
 * paths to callbacks, and opens URLs through the shell. Each dialog is modal, so a callback runs
 * before its method returns, and nothing is called when the user cancels.
 */
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;

namespace PrinoRa.Wpf.Services
{
    /// <summary>
    /// Windows標準ダイアログの表示を管理するクラス
    /// <para>パスの選択を促すダイアログはこのサービスを使用すること（Win10/11のバージョンによって表示が異なる問題の回避のため）</para>
    /// </summary>
    class Win32Service : IWin32Service
    {
        public void OpenFileDialog(string title, string filter, Action<string> callback, string? initialDirectory = null, bool multiselect = false)
        {
            var dialog = new OpenFileDialog()
            {
                //ダイアログのタイトルを設定
                Title = title,
                Multiselect = multiselect,
                Filter = filter
            };

            // Directory.Exists is false for null or missing paths, which leaves the dialog's own
            // default folder.
            if (Directory.Exists(initialDirectory))
            {
                dialog.InitialDirectory = initialDirectory;
            }

            if (dialog.ShowDialog() == true)
            {
                // With multiselect the callback runs once per chosen file, in the order FileNames
                // gives them.
                if (multiselect)
                {
                    foreach (var path in dialog.FileNames)
                    {
                        callback(path);
                    }
                    return;
                }

                callback(dialog.FileName);
            }
        }

        /// <summary>
        /// Single selection only: the callback's result is captured from the modal dialog and
        /// returned, or default is returned when the user cancels.
        /// </summary>
        public T? OpenFileDialog<T>(string title, string filter, Func<string, T?> callback, string? initialDirectory = null)
        {
            T? ret = default;

            OpenFileDialog(title, filter, (filePath) =>
            {
                ret = callback(filePath);
            }, initialDirectory, false);

            return ret;
        }

        public void SaveFileDialog(string title, string filter, string fileName, Action<string, int> callback, string? initialDirectory = null)
        {
            var dialog = new SaveFileDialog()
            {
                //ダイアログのタイトルを設定
                Title = title,
                FileName = fileName,
                Filter = filter
            };

            if (Directory.Exists(initialDirectory))
            {
                dialog.InitialDirectory = initialDirectory;
            }

            //ダイアログを表示する
            if (dialog.ShowDialog() == true)
            {
                // FilterIndex is 1-based, so picking the first filter entry reports 1, which lets
                // callers choose an extension.
                callback(dialog.FileName, dialog.FilterIndex);
            }
        }

        public void FolderBrowserDialog(Action<string> callback)
        {
            using var dialog = new System.Windows.Forms.FolderBrowserDialog();

            //ダイアログのタイトルを設定
            dialog.Description = Properties.Resx.Resource.DlgOpenFolderTitle;
            // Shows the resource text as the window title instead of only above the folder tree.
            dialog.UseDescriptionForTitle = true;

            //ダイアログを表示する
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                callback(dialog.SelectedPath);
            }
        }

        public void OpenWebsite(string url)
        {
            // UseShellExecute lets the shell open the URL with its default handler. Without it,
            // Process.Start would try to run the URL as an executable.
            var info = new ProcessStartInfo()
            {
                FileName = url,
                UseShellExecute = true
            };

            Process.Start(info);
        }
    }
}
