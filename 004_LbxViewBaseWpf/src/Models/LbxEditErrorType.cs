/*
 * Edit errors reported through ILbxObjectHandler.ErrorNotification. Only a cutline move error is
 * defined.
 */
namespace LbxViewBase.Wpf.Models
{
    public enum LbxEditErrorType
    {
        CutlineMoveError,
    }
}
