/*
 * Chooses whether clicking a text object selects it or starts editing. It is supplied through
 * SetTextClickBehavior.
 */
namespace LbxViewBase.Wpf.Models;

public enum TextClickBehavior
{
    Select,
    Edit,
}
