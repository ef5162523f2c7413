/*
 * Reports modifier key state: Shift, Ctrl, or whether the listed modifiers are all pressed.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace LbxViewBase.Wpf.Services;

public interface IKeyboardService
{
    bool AreAllModifiersPressed(List<ModifierKeys> keys);
    bool IsShiftPressed { get; }
    bool IsCtrlPressed { get; }
}
