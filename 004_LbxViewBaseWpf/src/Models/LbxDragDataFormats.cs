/*
 * Names the drag-and-drop data format that carries favorite object data. The sender and receiver
 * must use the same string.
 */
namespace LbxViewBase.Wpf.Models;

public static class LbxDragDataFormats
{
    public const string FavoriteObjects = "AlvaRixEditor.FavoriteObjects";
}
