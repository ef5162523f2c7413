using LibLbx;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Rectangle = System.Drawing.Rectangle;

namespace LbxViewBase.Wpf.Views;

/// <summary>
/// IME support for in-place text editing. The canvas has no text box: text input is taken from
/// the scroll viewer, so this class places the IME composition window at the caret, gives it the
/// edited text's font, hides the caret while a composition is open and completes a composition on
/// request.
/// </summary>
public class ImeEditor
{
    private const int WM_IME_STARTCOMPOSITION = 0x010D;
    private const int WM_IME_COMPOSITION = 0x010F;
    private const int GCS_COMPSTR = 0x0008;
    private const int NI_COMPOSITIONSTR = 0x0015;
    private const int CPS_COMPLETE = 0x0001;
    private const int CFS_POINT = 0x0002;

    [StructLayout(LayoutKind.Sequential)]
    private struct COMPOSITIONFORM
    {
        public int dwStyle;
        public int ptX;
        public int ptY;
        public int rcLeft;
        public int rcTop;
        public int rcRight;
        public int rcBottom;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct LOGFONT
    {
        public int lfHeight;
        public int lfWidth;
        public int lfEscapement;
        public int lfOrientation;
        public int lfWeight;
        public byte lfItalic;
        public byte lfUnderline;
        public byte lfStrikeOut;
        public byte lfCharSet;
        public byte lfOutPrecision;
        public byte lfClipPrecision;
        public byte lfQuality;
        public byte lfPitchAndFamily;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string lfFaceName;
    }

    [DllImport("imm32.dll")]
    private static extern nint ImmGetContext(nint hWnd);
    [DllImport("imm32.dll")]
    private static extern bool ImmReleaseContext(nint hWnd, nint hIMC);
    [DllImport("imm32.dll", CharSet = CharSet.Unicode)]
    private static extern int ImmGetCompositionStringW(nint hIMC, int dwIndex, byte[] lpBuf, int dwBufLen);
    [DllImport("imm32.dll")]
    private static extern bool ImmNotifyIME(nint hIMC, int dwAction, int dwIndex, int dwValue);
    [DllImport("imm32.dll")]
    private static extern bool ImmSetCompositionWindow(nint hIMC, ref COMPOSITIONFORM lpCompForm);
    [DllImport("imm32.dll", CharSet = CharSet.Unicode)]
    private static extern bool ImmSetCompositionFontW(nint hIMC, ref LOGFONT lplf);

    private readonly ScrollViewer _target;
    private HwndSource _hwndSource;
    private Action _hideCaret;

    /// <summary>
    /// The font of the text at the caret, its size already in device pixels of the canvas.
    /// </summary>
    public FontProperty _font;

    /// <summary>
    /// The element CaretRect is measured in.
    /// </summary>
    public Visual ParentVisual { get; set; }

    /// <summary>
    /// The caret in ParentVisual coordinates.
    /// </summary>
    public Rectangle CaretRect { get; private set; }

    public ImeEditor(ScrollViewer target)
    {
        _target = target;
        // The scroll viewer is no text control, so the IME must be switched on for it explicitly.
        InputMethod.SetIsInputMethodEnabled(_target, true);
    }

    /// <summary>
    /// The action runs when a composition starts.
    /// </summary>
    public void SetHideCaret(Action hideCaret)
    {
        _hideCaret = hideCaret;
    }

    public void Focus()
    {
        _target.Focus();
        Keyboard.Focus(_target);
    }

    public void SetCaretRect(Rectangle caretRect)
    {
        CaretRect = caretRect;
        UpdateCompositionWindow();
    }

    /// <summary>
    /// Commits an open composition as typed text. Returns false when none was open.
    /// </summary>
    public bool CompleteComposition()
    {
        if (_hwndSource == null) return false;
        var hWnd = _hwndSource.Handle;
        var hImc = ImmGetContext(hWnd);
        if (hImc == 0) return false;
        try
        {
            if (ImmGetCompositionStringW(hImc, GCS_COMPSTR, null, 0) <= 0) return false;
            return ImmNotifyIME(hImc, NI_COMPOSITIONSTR, CPS_COMPLETE, 0);
        }
        finally
        {
            ImmReleaseContext(hWnd, hImc);
        }
    }

    public void Window_GetKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        if (_hwndSource != null) return;
        _hwndSource = PresentationSource.FromVisual(_target) as HwndSource;
        _hwndSource?.AddHook(WndProc);
    }

    public void Window_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        if (_hwndSource == null) return;
        _hwndSource.RemoveHook(WndProc);
        _hwndSource = null;
    }

    private nint WndProc(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled)
    {
        // The window's IME messages concern this view only while the scroll viewer has the focus.
        if (!_target.IsKeyboardFocused) return 0;
        switch (msg)
        {
            case WM_IME_STARTCOMPOSITION:
                _hideCaret?.Invoke();
                UpdateCompositionWindow();
                break;
            case WM_IME_COMPOSITION:
                UpdateCompositionWindow();
                break;
        }
        return 0;
    }

    /// <summary>
    /// Moves the composition window to the caret and gives it the caret's font.
    /// </summary>
    private void UpdateCompositionWindow()
    {
        if (_hwndSource == null || ParentVisual == null || _hwndSource.RootVisual == null) return;
        if (!_hwndSource.RootVisual.IsAncestorOf(ParentVisual)) return;

        var toDevice = _hwndSource.CompositionTarget.TransformToDevice;
        var toRoot = ParentVisual.TransformToAncestor(_hwndSource.RootVisual);
        var topLeft = toDevice.Transform(toRoot.Transform(new Point(CaretRect.X, CaretRect.Y)));

        var hWnd = _hwndSource.Handle;
        var hImc = ImmGetContext(hWnd);
        if (hImc == 0) return;
        try
        {
            var form = new COMPOSITIONFORM { dwStyle = CFS_POINT, ptX = (int)topLeft.X, ptY = (int)topLeft.Y };
            ImmSetCompositionWindow(hImc, ref form);

            if (_font?.FontSize is int fontSize)
            {
                var logFont = new LOGFONT
                {
                    // A negative height asks for the character height without internal leading.
                    lfHeight = -(int)Math.Round(fontSize * toDevice.M22),
                    lfWeight = _font.Bold == true ? 700 : 400,
                    lfItalic = (byte)(_font.Italic == true ? 1 : 0),
                    lfCharSet = 1, // DEFAULT_CHARSET
                    lfFaceName = _font.FontName ?? string.Empty,
                };
                ImmSetCompositionFontW(hImc, ref logFont);
            }
        }
        finally
        {
            ImmReleaseContext(hWnd, hImc);
        }
    }
}
