/*
 * Draws the label onto a System.Drawing Graphics at given offsets and exposes RenderScale,
 * bounding rectangles and dp-to-lp rectangle conversion. Its CanvasAttachedRender event fits
 * ILbxObjectHandler.CanvasAttachedRenderHandler.
 */
using LibLbx;
using System.ComponentModel;
using System.Drawing;
using System;

namespace LbxViewBase.Wpf.Models;

public interface ILbxViewRenderer : INotifyPropertyChanged
{
    IEditTextObjectHandler GetEditTextObjectHandler();

    double RenderScale { get; set; }
    ILbxViewSettings LbxViewSettings { set; get; }
    event EventHandler<CanvasRenderEventArgs>? CanvasAttachedRender;
    event EventHandler<CanvasRenderEventArgs>? CanvasUnattachedRender;
    Rectangle GetRectContainingAllObjects();
    Rectangle GetRectContainingPrintableArea();
    Rectangle DpToLpRectangle(Rectangle dpRect);

    void Render(Graphics graphic, int offsetX, int offsetY);
}
