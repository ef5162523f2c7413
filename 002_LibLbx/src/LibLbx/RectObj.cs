using System;
using System.Drawing;

namespace LibLbx
{
    /******** RectObj **********/
    internal sealed class RectObj : PtObj, IRectObj
    {
        internal lbxcore.IRectObj rect;

        public RectObj(lbxcore.IRectObj rectObj)
            : base(rectObj)
        {
            rect = rectObj;
        }

        /// <summary>
        /// Round once its corners have a radius: a rounded rectangle just added answers Square, so
        /// 004 drags it out by its Center handle before it sets its corners (LbxObjectHandler.MouseMoveAndDoubleClick.cs).
        /// </summary>
        public RectShape Shape
        {
            get => rect.Shape == (int)RectShape.Round && rect.Radius.IsEmpty ? RectShape.Square : (RectShape)rect.Shape;
            set { rect.Shape = (int)value; Modified(); }
        }

        /// <summary>A rounded rectangle's corner handle lies its corner radius in from the top-left corner.</summary>
        public override Point GetHandle(HandleNumber handle)
        {
            if (handle != HandleNumber.CenterPointForRoundedCorners || Shape != RectShape.Round) return base.GetHandle(handle);
            return Position.Location + rect.Corner;
        }

        /// <summary>A rounded rectangle answers its corner handle at that point only, so the rest of the box still moves it.</summary>
        public override int HitTest(Point point, IPtCanvas canvas, Size handleSize)
        {
            int hit = base.HitTest(point, canvas, handleSize);
            if (hit != (int)HandleNumber.CenterPointForRoundedCorners || Shape != RectShape.Round) return hit;
            var p = GetHandle(HandleNumber.CenterPointForRoundedCorners);
            return Math.Abs(point.X - p.X) <= handleSize.Width / 2 && Math.Abs(point.Y - p.Y) <= handleSize.Height / 2 ? hit : 0;
        }

        /// <summary>The corner handle sets the corner radius: how far the point lies in from the top-left corner, at most half the box.</summary>
        public override void MoveHandleTo(IPtCanvas canvas, HandleNumber handle, Point point)
        {
            if (handle != HandleNumber.CenterPointForRoundedCorners || rect.Shape != (int)RectShape.Round)
            {
                base.MoveHandleTo(canvas, handle, point);
                return;
            }
            var r = Position;
            rect.Radius = new Size(Math.Clamp(point.X - Math.Min(r.Left, r.Right), 0, Math.Abs(r.Width) / 2), Math.Clamp(point.Y - Math.Min(r.Top, r.Bottom), 0, Math.Abs(r.Height) / 2));
            Modified();
        }
    }
}
