/*
 * Shows the ruler's unit caption as one TextBlock, "mm" or "inch" chosen from the inherited IsMm
 * flag, which is added to the canvas when the control loads. After that, Render only rewrites the
 * caption's text, and Dispose detaches the Loaded handler.
 */
using System;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;

namespace LbxViewBase.Wpf.Views;

/// <summary>
/// ルーラーの単位表示
/// </summary>
internal class RulerUnitView : RulerUnitCanvas, IDisposable
{
    // 文字フォントサイズの標準
    private const double FontSizeInMm = 10.0;
    private const double FontSizeInInch = 10.0;

    private TextBlock? _unitTextBlodk;

    private readonly CompositeDisposable _disposables = [];

    public RulerUnitView()
    {
        // 描画イベントを設定する
        Loaded += OnLoaded;
        // Registering the unhook in the composite lets Dispose remove the Loaded handler, so a
        // disposed view stops building its caption on load.
        _disposables.Add(Disposable.Create(() =>
        {
            // 描画イベントを解除
            Loaded -= OnLoaded;
        }));
    }

    public void Dispose()
    {
        _disposables.Dispose();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // 単位表示のテキストブロックを追加
        _unitTextBlodk = new TextBlock
        {
            Text = IsMm ? "mm" : "inch",
            FontSize = IsMm ? FontSizeInMm : FontSizeInInch,
            Foreground = UnitTextForegroundColor,
            Margin = new Thickness(2, 0, 0, 0),
        };
        Children.Add(_unitTextBlodk);

        // 描画する
        Render();
    }

    /// <summary>
    /// 再描画する
    /// </summary>
    public override void Render()
    {
        // Render can be called before Loaded has created the caption, and then it does nothing.
        if (_unitTextBlodk != null)
        {
            _unitTextBlodk.Text = IsMm ? "mm" : "inch";
        }
    }
}
