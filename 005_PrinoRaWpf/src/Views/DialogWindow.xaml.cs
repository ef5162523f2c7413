/*
 * A WPF window that Prism's dialog service uses through the IDialogWindow members, each mapped
 * onto the Window base. Its ShowDialog makes the window modal only to its owner. It disables the
 * owner through user32, shows itself modeless, and waits in a nested dispatcher frame until the
 * window closes. Handlers attached before showing adjust the window style buttons for certain
 * content types, and re-enable and activate the owner on close.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Threading;
using PrismDialogWindow = Prism.Services.Dialogs.IDialogWindow;
using IDialogResult = Prism.Services.Dialogs.IDialogResult;
using PrinoRa.Wpf.ViewModels;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace PrinoRa.Wpf.Views;

public partial class DialogWindow : Window, PrismDialogWindow
{
    public IDialogResult Result { get; set; } = null!;

    [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
    private static extern int GetWindowLong(nint hwnd, int index);
    [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
    private static extern int SetWindowLong(nint hwnd, int index, int value);
    [DllImport("user32.dll", EntryPoint = "EnableWindow")]
    private static extern bool EnableWindow(nint hWnd, bool bEnable);

    public DialogWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Blocks the caller of Show while the UI keeps pumping messages. PushFrame returns only after
    /// OnWindowClosed sets Continue to false.
    /// </summary>
    private class DialogShowHelper
    {
        private readonly Window? _window;
        private DispatcherFrame? _dispatcherFrame;

        internal DialogShowHelper(Window window)
        {
            _window = window;
        }

        internal void Show()
        {
            _window!.Closed += OnWindowClosed;
            _window.Show();

            _dispatcherFrame = new DispatcherFrame();
            Dispatcher.PushFrame(_dispatcherFrame);
        }

        private void OnWindowClosed(object? source, EventArgs eventArgs)
        {
            // A null frame means the wait has already ended, so a second Closed call does nothing.
            if (_dispatcherFrame == null)
            {
                return;
            }

            _window!.Closed -= OnWindowClosed;

            _dispatcherFrame.Continue = false;
            _dispatcherFrame = null;
        }
    }

    /// <summary>
    /// When true, the standard ShowDialog is used, which disables every window of the application
    /// rather than only the owner.
    /// </summary>
    internal bool IsBlockAllWindow { get; set; }

    /// <summary>
    /// ウインドウを表示する
    /// </summary>
    public new bool? ShowDialog()
    {
        if (IsBlockAllWindow)
        {
            return base.ShowDialog();
        }

        if (Owner != null)
        {
            // Only the owner is disabled, so other top-level windows stay usable while this dialog
            // is open.
            EnableWindow(new WindowInteropHelper(Owner).Handle, false);
        }

        // ウィンドウ生成時にウィンドウスタイルを調整する
        this.SourceInitialized += SpecialDialogWindow_Initialized;

        // クローズ時にオーナーを有効に戻す
        this.Closing += SpecialDialogWindow_Closing;

        // モードレスとして、下層にメッセージポンプを立てて待つ
        new DialogShowHelper(this).Show();

        // Runs only after the window has closed and the nested frame has ended.
        return DialogResult;
    }

    /// <summary>
    /// 表示するビューに応じて最小化・最大化ボタンを無効にする
    /// </summary>
    private void SpecialDialogWindow_Initialized(object? sender, EventArgs e)
    {
        var window = sender as DialogWindow;

        // 最小化ボタンを無効にする
        if (window is { Content: PrintSettingView or TransferView or EditDatabaseView or OptionView or MergeFieldView })
        {
            var hwnd = new WindowInteropHelper(this).Handle;
            // The -16 index reads the window style word. Clearing bit 0x00020000 removes the
            // minimize box; 0x00030000 below also clears the maximize bit.
            int ws = GetWindowLong(hwnd, -16);
            SetWindowLong(hwnd, -16, ws & ~0x00020000);
        }

        window = sender as DialogWindow;
        if (window?.Content is InsertBarcodeDialogView)
        {
            // 最小化・最大化ボタンを無効にする
            var hwnd = new WindowInteropHelper(this).Handle;
            int ws = GetWindowLong(hwnd, -16);
            SetWindowLong(hwnd, -16, ws & ~0x00030000);
        }
        // Unsubscribed after its first run; the style only needs setting when the native window is
        // created.
        this.SourceInitialized -= SpecialDialogWindow_Initialized;
    }

    /// <summary>
    /// クローズ時にオーナーを有効に戻してアクティブにする
    /// </summary>
    private void SpecialDialogWindow_Closing(object? sender, CancelEventArgs e)
    {
        // While another handler has cancelled the close, this handler stays subscribed so that a
        // later, real close still re-enables the owner.
        if (e.Cancel)
        {
            return;
        }
        this.Closing -= SpecialDialogWindow_Closing;

        // オーナーを有効にする
        if (Owner != null)
        {
            // Re-enabled before the window closes, so activating the owner has an enabled window
            // to take focus.
            EnableWindow(new WindowInteropHelper(Owner).Handle, true);
            // クローズ時にオーナーウィンドウをアクティブにする
            Owner.Activate();
        }
    }

    #region IDialogWindow 実装

    object? PrismDialogWindow.Content
    {
        get => Content;
        set => Content = value;
    }

    void PrismDialogWindow.Close()
    {
        Close();
    }

    Window PrismDialogWindow.Owner
    {
        get => base.Owner;
        set => base.Owner = value;
    }

    void PrismDialogWindow.Show()
    {
        Show();
    }

    object PrismDialogWindow.DataContext
    {
        get => base.DataContext;
        set => base.DataContext = value;
    }

    event RoutedEventHandler PrismDialogWindow.Loaded
    {
        add => Loaded += value;
        remove => Loaded -= value;
    }

    event EventHandler PrismDialogWindow.Closed
    {
        add => Closed += value;
        remove => Closed -= value;
    }

    event CancelEventHandler PrismDialogWindow.Closing
    {
        add => Closing += value;
        remove => Closing -= value;
    }

    Style PrismDialogWindow.Style
    {
        get => base.Style;
        set => base.Style = value;
    }

    #endregion
}
