using PrinoRa.Wpf.Resources.Controls;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace PrinoRa.Wpf.Resources.AttachedProperty;

/// <summary>
/// 添付プロパティで提供する標準Windowの追加機能
/// </summary>
public static class WindowProperties
{
    // SC_CLOSEのメニューID: 0xF060
    private const uint SC_CLOSE = 0xF060;
    private const uint MF_ENABLED = 0x00000000;
    private const uint MF_GRAYED = 0x00000001;

    [DllImport("user32.dll")]
    static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);
    /// <summary>
    /// Enables, disables, or grays the specified menu item.
    /// </summary>
    /// <returns>
    /// If successful, returns the previous state of the item (MF_ENABLED, MF_GRAYED, or MF_DISABLED), otherwise returns -1.
    /// </returns>
    /// <remarks>
    /// Windows 10: If the specified item invokes a submenu, the return value is the most recent state of the submenu item. It
    /// is not the state of any particular item on the submenu.
    /// </remarks>
    [DllImport("user32.dll")]
    static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);

    /// <summary>
    /// <see cref="Window"/> の閉じるボタンを制御する添付プロパティ
    /// </summary>
    public static readonly DependencyProperty IsCloseButtonEnabledProperty =
        DependencyProperty.RegisterAttached(
            "IsCloseButtonEnabled",
            typeof(bool),
            typeof(WindowProperties),
            new PropertyMetadata(true, OnIsCloseButtonEnabledChanged));

    public static void SetIsCloseButtonEnabled(Window window, bool value)
        => window.SetValue(IsCloseButtonEnabledProperty, value);

    public static bool GetIsCloseButtonEnabled(Window window) => (bool)window.GetValue(IsCloseButtonEnabledProperty);

    /// <summary>
    /// The system menu only exists once the window has a handle, so the state is applied at
    /// SourceInitialized and again at Loaded. The handlers are attached once per window and always
    /// apply the current value; if the handle already exists, the value is applied immediately.
    /// </summary>
    private static void OnIsCloseButtonEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is Window window && e.NewValue is bool enabled)
        {
            // ウィンドウがロードされたときに実行
            window.Loaded -= OnCloseButtonWindowEvent;
            window.Loaded += OnCloseButtonWindowEvent;
            // ウィンドウのハンドルが初期化されたときに実行
            window.SourceInitialized -= OnCloseButtonWindowEvent;
            window.SourceInitialized += OnCloseButtonWindowEvent;
            if (new WindowInteropHelper(window).Handle != IntPtr.Zero)
            {
                UpdateCloseButtonState(window, enabled);
            }
        }
    }

    private static void OnCloseButtonWindowEvent(object? sender, EventArgs e)
    {
        if (sender is Window window)
        {
            UpdateCloseButtonState(window, GetIsCloseButtonEnabled(window));
        }
    }

    /// <summary>
    /// <see cref="Window"/> にUACアイコンを付与する添付プロパティ
    /// </summary>
    public static readonly DependencyProperty IsUacShieldVisibleProperty =
        DependencyProperty.RegisterAttached(
            "IsUacShieldVisible",
            typeof(bool),
            typeof(WindowProperties),
            new PropertyMetadata(false, OnIsUacShieldVisibleChanged));

    public static void SetIsUacShieldVisible(Window window, bool value)
        => window.SetValue(IsUacShieldVisibleProperty, value);

    public static bool GetIsUacShieldVisible(Window window) => (bool)window.GetValue(IsUacShieldVisibleProperty);

    private static void OnIsUacShieldVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is Window window && e.NewValue is bool visible)
        {
            // When false, the window icon is cleared rather than restored to an earlier icon.
            window.Icon = visible ? CreateUacShieldImage.GetSecurityIcon() : null;
        }
    }

    private static void UpdateCloseButtonState(Window window, bool enabled)
    {
        // ウィンドウハンドルを取得
        var helper = new WindowInteropHelper(window);
        var handle = helper.Handle;

        // システムメニューを取得
        var hMenu = GetSystemMenu(handle, false);

        // 閉じるボタンの有効/無効を設定
        EnableMenuItem(hMenu, SC_CLOSE, enabled ? MF_ENABLED : MF_GRAYED);
    }
}
