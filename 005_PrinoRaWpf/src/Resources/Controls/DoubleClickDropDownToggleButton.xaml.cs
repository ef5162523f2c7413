/*
 * Pairs a toggle button with an arrow button that opens a popup list, and exposes the commands,
 * checked state, items and selection as bindable dependency properties. Picking an item writes it
 * to SelectedItem, closes the popup and runs Command with that item. Each press on the main toggle
 * goes to a ToggleButtonDoubleClickCommandHandler, first to record IsChecked and then to try
 * MainButtonDoubleClickCommand; the following click hands it Command and CancelCommand. While the
 * popup is open, the owning window's PreviewKeyDown is watched so Escape can close it. That
 * subscription is removed when the popup closes.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace PrinoRa.Wpf.Resources.Controls;

/// <summary>
/// Interaction logic for DoubleClickDropDownToggleButton.xaml
/// </summary>
public partial class DoubleClickDropDownToggleButton : UserControl
{
    /// <summary>
    /// クリック時に実行するコマンドを識別するプロパティのインスタンス
    /// </summary>
    public static readonly DependencyProperty CommandProperty =
        DependencyProperty.Register(
            nameof(Command),
            typeof(ICommand),
            typeof(DoubleClickDropDownToggleButton)
        );

    /// <summary>
    /// チェックフラグを識別するプロパティのインスタンス
    /// </summary>
    public static readonly DependencyProperty IsCheckedProperty =
        DependencyProperty.Register(
            nameof(IsChecked),
            typeof(bool),
            typeof(DoubleClickDropDownToggleButton),
            new FrameworkPropertyMetadata(
                false,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault
            )
        );

    /// <summary>
    /// ドロップダウンリストのアイテムを識別するプロパティのインスタンス
    /// </summary>
    public static readonly DependencyProperty ItemsSourceProperty =
        DependencyProperty.Register(
            nameof(ItemsSource),
            typeof(IEnumerable),
            typeof(DoubleClickDropDownToggleButton)
        );

    /// <summary>
    /// 選択中のアイテムを識別するプロパティのインスタンス
    /// </summary>
    public static readonly DependencyProperty SelectedItemProperty =
        DependencyProperty.Register(
            nameof(SelectedItem),
            typeof(object),
            typeof(DoubleClickDropDownToggleButton),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault
            )
        );

    /// <summary>
    /// アイコンのリソース名を識別するプロパティのインスタンス
    /// </summary>
    public static readonly DependencyProperty SelectedItemIconResourceNameProperty =
        DependencyProperty.Register(
            nameof(SelectedItemIconResourceName),
            typeof(string),
            typeof(DoubleClickDropDownToggleButton)
        );

    /// <summary>
    /// ツールチップを識別するプロパティのインスタンス
    /// </summary>
    public static readonly DependencyProperty SelectedItemToolTipProperty =
        DependencyProperty.Register(
            nameof(SelectedItemToolTip),
            typeof(string),
            typeof(DoubleClickDropDownToggleButton)
        );

    /// <summary>
    /// ラベルを識別するプロパティのインスタンス
    /// </summary>
    public static readonly DependencyProperty LabelTextProperty =
        DependencyProperty.Register(
            nameof(LabelText),
            typeof(string),
            typeof(DoubleClickDropDownToggleButton)
        );

    /// <summary>
    /// ダブルクリック時に実行するコマンドを識別するプロパティのインスタンス
    /// </summary>
    public static readonly DependencyProperty MainButtonDoubleClickCommandProperty =
        DependencyProperty.Register(
            nameof(MainButtonDoubleClickCommand),
            typeof(ICommand),
            typeof(DoubleClickDropDownToggleButton)
        );

    /// <summary>
    /// チェック状態をキャンセルする際に実行するコマンドを識別するプロパティのインスタンス
    /// </summary>
    public static readonly DependencyProperty CancelCommandProperty =
        DependencyProperty.Register(
            nameof(CancelCommand),
            typeof(ICommand),
            typeof(DoubleClickDropDownToggleButton)
        );

    /// <summary>
    /// クリック時に実行するコマンドを取得・設定する
    /// </summary>
    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    /// <summary>
    /// チェックフラグを取得・設定する
    /// </summary>
    public bool IsChecked
    {
        // IsChecked and SelectedItem are registered with BindsTwoWayByDefault, so bindings to them
        // write back without setting Mode=TwoWay.
        get => (bool)GetValue(IsCheckedProperty);
        set => SetValue(IsCheckedProperty, value);
    }

    /// <summary>
    /// ドロップダウンリストのアイテムを取得・設定する
    /// </summary>
    public IEnumerable ItemsSource
    {
        get => (IEnumerable)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    /// <summary>
    /// 選択中のアイテムを取得・設定する
    /// </summary>
    public object SelectedItem
    {
        // Holds the last item picked from the list, and is the parameter passed to Command,
        // CancelCommand and MainButtonDoubleClickCommand.
        get => GetValue(SelectedItemProperty);
        set => SetValue(SelectedItemProperty, value);
    }

    /// <summary>
    /// アイコンのリソース名を取得・設定する
    /// </summary>
    public string SelectedItemIconResourceName
    {
        get => (string)GetValue(SelectedItemIconResourceNameProperty);
        set => SetValue(SelectedItemIconResourceNameProperty, value);
    }

    /// <summary>
    /// ツールチップを取得・設定する
    /// </summary>
    public string SelectedItemToolTip
    {
        get => (string)GetValue(SelectedItemToolTipProperty);
        set => SetValue(SelectedItemToolTipProperty, value);
    }

    /// <summary>
    /// ラベルを取得・設定する
    /// </summary>
    public string LabelText
    {
        get => (string)GetValue(LabelTextProperty);
        set => SetValue(LabelTextProperty, value);
    }

    /// <summary>
    /// ダブルクリック時に実行するコマンドを取得・設定する
    /// </summary>
    public ICommand MainButtonDoubleClickCommand
    {
        get => (ICommand)GetValue(MainButtonDoubleClickCommandProperty);
        set => SetValue(MainButtonDoubleClickCommandProperty, value);
    }

    /// <summary>
    /// チェック状態をキャンセルする際に実行するコマンドを取得・設定する
    /// </summary>
    public ICommand CancelCommand
    {
        get => (ICommand)GetValue(CancelCommandProperty);
        set => SetValue(CancelCommandProperty, value);
    }

    /// <summary>
    /// The preview mouse-down handler and the click handler below share this instance and call it
    /// in that order for each press.
    /// </summary>
    private readonly ToggleButtonDoubleClickCommandHandler _doubleClickCommandHandler = new();

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public DoubleClickDropDownToggleButton()
    {
        InitializeComponent();
    }

    /// <summary>
    /// ドロップダウンの開く矢印を押したとき
    /// </summary>
    /// <param name="sender">オブジェクト</param>
    /// <param name="e">イベント情報</param>
    private void ArrowButton_Click(object sender, RoutedEventArgs e)
    {
        // アイテムリストボックスの選択アイテムを初期化
        ItemListBox.SelectedItem = null;

        // ポップアップを表示
        ItemPopup.IsOpen = true;

        // GetWindow returns null when the control is not hosted in a window; the popup still
        // opens, but Escape will not close it.
        var window = Window.GetWindow(this);
        if (window == null)
        {
            return;
        }

        // ドロップダウンが出ている間はキー入力を監視する
        window.PreviewKeyDown -= Window_PreviewKeyDown;
        // Removing before adding stops repeated arrow clicks from stacking subscriptions, so each
        // Escape runs the handler once.
        window.PreviewKeyDown += Window_PreviewKeyDown;
    }

    /// <summary>
    /// ポップアップのフォーカスがなくなった時
    /// </summary>
    /// <param name="sender">オブジェクト</param>
    /// <param name="e">イベント情報</param>
    /// <remarks>
    /// 他所へフォーカスが移った場合にドロップダウンを閉じる
    /// </remarks>
    private void ItemPopup_LostFocus(object sender, RoutedEventArgs e)
    {
        ItemPopup.IsOpen = false;
    }

    private void ItemPopup_Closed(object? sender, EventArgs e)
    {
        // Unsubscribing on Closed covers every path that sets IsOpen to false, including Escape,
        // an item pick and lost focus.
        var window = Window.GetWindow(this);
        if (window != null)
        {
            window.PreviewKeyDown -= Window_PreviewKeyDown;
        }
    }

    /// <summary>
    /// アイテムリストボックスの選択変更時
    /// </summary>
    /// <param name="sender">オブジェクト</param>
    /// <param name="e">イベント情報</param>
    private void ItemListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // 先頭アイテムを自動選択するので
        // それを防ぐため、null選択時はスルー
        if (ItemListBox.SelectedItem == null)
        {
            return;
        }

        // Only SelectedItem changes here; Command waits until the mouse button is released over
        // the list.
        SelectedItem = ItemListBox.SelectedItem;
    }

    /// <summary>
    /// アイテムリストボックスの左マウスボタンアップ時
    /// </summary>
    /// <param name="sender">オブジェクト</param>
    /// <param name="e">イベント情報</param>
    /// <remarks>
    /// クリックしたアイテムにコマンドを実行させたいので、マウスイベントで発動させる
    /// 表示だけされて"実行"できないアイテムもあるが、後ほどコマンド側で制御してほしい
    /// </remarks>
    private void ItemListBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // 先頭アイテムを自動選択するので
        // それを防ぐため、null選択時はスルー
        if (ItemListBox.SelectedItem == null)
        {
            return;
        }

        // ポップアップを閉じる
        ItemPopup.IsOpen = false;

        // コマンド実行
        Command?.Execute(SelectedItem);
    }

    /// <summary>
    /// トグルボタンの左マウスボタンダウン時
    /// </summary>
    /// <param name="sender">オブジェクト</param>
    /// <param name="e">イベント情報</param>
    private void ToggleButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // ダブルクリック判定
        _doubleClickCommandHandler.CaptureCheckedState(IsChecked);
        // Recording on preview mouse-down captures IsChecked before this press's Click is handled;
        // a double click is checked with MainButtonDoubleClickCommand and SelectedItem as its
        // parameter.
        _doubleClickCommandHandler.HandleDoubleClick(e, MainButtonDoubleClickCommand, SelectedItem);
    }

    /// <summary>
    /// トグルボタンのクリック時
    /// </summary>
    /// <param name="sender">オブジェクト</param>
    /// <param name="e">イベント情報</param>
    private void ToggleButton_Click(object sender, RoutedEventArgs e)
    {
        // Passes true for executeCommandWithoutCanExecute, while the plain DoubleClickToggleButton
        // passes false, so here the command runs from the unchecked state without CanExecute.
        _doubleClickCommandHandler.ExecuteClickCommand(
            Command,
            CancelCommand,
            SelectedItem,
            executeCommandWithoutCanExecute: true
        );
    }

    /// <summary>
    /// Acts only on Escape while the popup is open; other keys, and Escape with the popup closed,
    /// pass through untouched.
    /// </summary>
    private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Escape || !ItemPopup.IsOpen)
        {
            return;
        }

        ItemPopup.IsOpen = false;
        // Marking it handled keeps the window's other key handling from also acting on this
        // Escape.
        e.Handled = true;
    }
}
