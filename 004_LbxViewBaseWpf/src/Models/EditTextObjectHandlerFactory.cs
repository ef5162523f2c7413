/*
 * Creates the text-editing handler behind its public interface, so callers can obtain the internal
 * implementation.
 */
using LibLbx;

namespace LbxViewBase.Wpf.Models;

public class EditTextObjectHandlerFactory
{
    public static IEditTextObjectHandler Create(IPtCanvas ptCanvas, ILbxObjectHandler lbxObjectHandler)
    {
        return new EditTextObjectHandler(ptCanvas, lbxObjectHandler);
    }
}
