/*
 * Checks the currently pressed keyboard modifiers against a list of required ones.
 */
using System.Windows.Input;

namespace LbxViewBase.Wpf.Services;

public class KeyboardService : IKeyboardService
{
    public bool AreAllModifiersPressed(List<ModifierKeys> keys)
    {
        // A null or empty list returns false. Otherwise every listed key's bits must be set in
        // Keyboard.Modifiers, and extra modifiers don't matter, so holding Ctrl+Shift satisfies a
        // list holding only Shift.
        if (keys == null || keys.Count == 0)
        {
            return false;
        }

        var bRet = true;
        foreach (var key in keys)
        {
            bRet = bRet && ((Keyboard.Modifiers & key) == key);
        }
        return bRet;
    }

    public bool IsShiftPressed => AreAllModifiersPressed([ModifierKeys.Shift]);

    public bool IsCtrlPressed => AreAllModifiersPressed([ModifierKeys.Control]);
}
