/*
 * Wraps a toggle button whose click, double-click and cancel actions are bindable commands that
 * share one CommandParameter. On each press, IsChecked is first recorded in a
 * ToggleButtonDoubleClickCommandHandler, which is then given DoubleClickCommand to handle a double
 * click. The Click that follows hands Command and CancelCommand to the same handler, with
 * CommandParameter as the argument for both. ButtonContent and ButtonStyle are exposed as plain
 * bindable values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PrinoRa.Wpf.Resources.Controls;

/// <summary>
/// Interaction logic for DoubleClickToggleButton.xaml
/// </summary>
public partial class DoubleClickToggleButton : UserControl
{
    public static readonly DependencyProperty CommandProperty =
        DependencyProperty.Register(
            nameof(Command),
            typeof(ICommand),
            typeof(DoubleClickToggleButton)
        );

    public static readonly DependencyProperty DoubleClickCommandProperty =
        DependencyProperty.Register(
            nameof(DoubleClickCommand),
            typeof(ICommand),
            typeof(DoubleClickToggleButton)
        );

    public static readonly DependencyProperty CancelCommandProperty =
        DependencyProperty.Register(
            nameof(CancelCommand),
            typeof(ICommand),
            typeof(DoubleClickToggleButton)
        );

    /// <summary>
    /// This one value is passed to the click, double-click and cancel commands alike.
    /// </summary>
    public static readonly DependencyProperty CommandParameterProperty =
        DependencyProperty.Register(
            nameof(CommandParameter),
            typeof(object),
            typeof(DoubleClickToggleButton)
        );

    /// <summary>
    /// Registered with BindsTwoWayByDefault, so a bound source is updated without setting
    /// Mode=TwoWay.
    /// </summary>
    public static readonly DependencyProperty IsCheckedProperty =
        DependencyProperty.Register(
            nameof(IsChecked),
            typeof(bool),
            typeof(DoubleClickToggleButton),
            new FrameworkPropertyMetadata(
                false,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault
            )
        );

    public static readonly DependencyProperty ButtonContentProperty =
        DependencyProperty.Register(
            nameof(ButtonContent),
            typeof(object),
            typeof(DoubleClickToggleButton)
        );

    public static readonly DependencyProperty ButtonStyleProperty =
        DependencyProperty.Register(
            nameof(ButtonStyle),
            typeof(Style),
            typeof(DoubleClickToggleButton)
        );

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public ICommand DoubleClickCommand
    {
        get => (ICommand)GetValue(DoubleClickCommandProperty);
        set => SetValue(DoubleClickCommandProperty, value);
    }

    public ICommand CancelCommand
    {
        get => (ICommand)GetValue(CancelCommandProperty);
        set => SetValue(CancelCommandProperty, value);
    }

    public object CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    public bool IsChecked
    {
        get => (bool)GetValue(IsCheckedProperty);
        set => SetValue(IsCheckedProperty, value);
    }

    public object ButtonContent
    {
        get => GetValue(ButtonContentProperty);
        set => SetValue(ButtonContentProperty, value);
    }

    public Style ButtonStyle
    {
        get => (Style)GetValue(ButtonStyleProperty);
        set => SetValue(ButtonStyleProperty, value);
    }

    /// <summary>
    /// The mouse-down and click handlers below share this instance and call it in that order for
    /// each press.
    /// </summary>
    private readonly ToggleButtonDoubleClickCommandHandler _doubleClickCommandHandler = new();

    public DoubleClickToggleButton()
    {
        InitializeComponent();
    }

    private void ToggleButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Recorded on preview mouse-down, so the handler holds the value from before this press's
        // Click is handled.
        _doubleClickCommandHandler.CaptureCheckedState(IsChecked);

        // The double-click check receives the same CommandParameter that the click and cancel
        // commands get.
        _doubleClickCommandHandler.HandleDoubleClick(
            e,
            DoubleClickCommand,
            CommandParameter
        );
    }

    private void ToggleButton_Click(object sender, RoutedEventArgs e)
    {
        // Passes false for executeCommandWithoutCanExecute, unlike the drop-down variant, which passes true.
        // The same CommandParameter goes to both the click command and the cancel command.
        _doubleClickCommandHandler.ExecuteClickCommand(
            Command,
            CancelCommand,
            CommandParameter,
            executeCommandWithoutCanExecute: false
        );
    }
}
