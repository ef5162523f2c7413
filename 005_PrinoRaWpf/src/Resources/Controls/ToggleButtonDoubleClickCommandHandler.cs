/*
 * Helps a toggle-style control run its commands. CaptureCheckedState records the checked state at
 * mouse-down. ExecuteClickCommand later runs the cancel command if the control was checked, and
 * the main command otherwise. HandleDoubleClick runs a separate command on the second click. The
 * state must be captured before the click command runs.
 */
using System.Windows;
using System.Windows.Input;

namespace PrinoRa.Wpf.Resources.Controls
{
    internal sealed class ToggleButtonDoubleClickCommandHandler
    {
        private bool _wasCheckedOnMouseLeftButtonDown;

        public void CaptureCheckedState(bool isChecked)
        {
            _wasCheckedOnMouseLeftButtonDown = isChecked;
        }

        public void HandleDoubleClick(MouseButtonEventArgs e, ICommand doubleClickCommand, object commandParameter)
        {
            // Only ClickCount 2 counts, so a third click in a row runs nothing.
            if (e.ClickCount != 2 || doubleClickCommand == null)
            {
                return;
            }

            if (doubleClickCommand.CanExecute(commandParameter))
            {
                doubleClickCommand.Execute(commandParameter);
            }

            // Marked handled even when CanExecute returned false.
            e.Handled = true;
        }

        public void ExecuteClickCommand(ICommand command, ICommand cancelCommand, object commandParameter, bool executeCommandWithoutCanExecute = false)
        {
            // If the control was checked, the main command never runs, even when cancelCommand is
            // null.
            if (_wasCheckedOnMouseLeftButtonDown)
            {
                if (cancelCommand != null && cancelCommand.CanExecute(commandParameter))
                {
                    cancelCommand.Execute(commandParameter);
                }

                return;
            }

            if (command is null) return;

            // The flag lets callers run the command without asking CanExecute.
            if ((executeCommandWithoutCanExecute) || (command.CanExecute(commandParameter)))
            {
                command.Execute(commandParameter);
            }
        }
    }
}
