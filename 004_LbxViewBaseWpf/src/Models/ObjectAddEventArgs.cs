/*
 * Event data holding one System.Drawing rectangle, fixed at construction and read-only.
 */
using System;
using System.Drawing;

namespace LbxViewBase.Wpf.Models;

public class ObjectAddEventArgs : EventArgs
{
    public Rectangle Rect { get; }

    public ObjectAddEventArgs(Rectangle newRect)
    {
        Rect = newRect;
    }
}
