/*
 * Wraps an engine polygon object. For lines, the first and last points serve as the StartPoint and
 * EndPoint handles for hit tests, reads and drags, while other shapes use PtObj's box handles.
 * Every edit of the points or the shape ends with Modified().
 */
using System;
using System.Drawing;
using System.Linq;

namespace LibLbx
{
    /******** PolyObj **********/
    internal sealed class PolyObj : PtObj, IPolyObj
    {
        internal lbxcore.IPolyObj poly;

        public PolyObj(lbxcore.IPolyObj polyObj)
            : base(polyObj)
        {
            poly = polyObj;
        }

        public PolyShape Shape
        {
            get => (PolyShape)poly.Shape;
            set { poly.Shape = (int)value; Modified(); }
        }

        /// <summary>With isShorten the point replaces the last one instead of adding another.</summary>
        public void AddPoint(Point point, bool isShorten = false)
        {
            // Points [A,B,C] with D and isShorten give [A,B,D]; with only [A], nothing is removed
            // and the result is [A,D].
            if (isShorten && poly.Points.Count > 1) poly.Points.RemoveAt(poly.Points.Count - 1);
            poly.Add(point);
            Modified();
        }

        public Point GetPoint(int index) => poly.Points[index];

        /// <summary>A line's two ends are its StartPoint and EndPoint handles.</summary>
        public override int HitTest(Point point, IPtCanvas canvas, Size handleSize)
        {
            if (Shape == PolyShape.Line && poly.Points.Count >= 2)
            {
                foreach (var handle in new[] { HandleNumber.StartPoint, HandleNumber.EndPoint })
                {
                    var p = GetHandle(handle);
                    // A point hits a handle within half the handle size each way: with 8×8
                    // handles, that is up to 4 units from it.
                    if (Math.Abs(point.X - p.X) <= handleSize.Width / 2 && Math.Abs(point.Y - p.Y) <= handleSize.Height / 2) return (int)handle;
                }
                // When both ends are missed, a point inside the box gives Center and anything else
                // gives 0.
                return Position.Contains(point) ? (int)HandleNumber.Center : 0;
            }
            return base.HitTest(point, canvas, handleSize);
        }

        /// <summary>A line's ends are its StartPoint and EndPoint (TopLeft and Top); other shapes answer their box.</summary>
        public override Point GetHandle(HandleNumber handle)
        {
            if (Shape == PolyShape.Line && handle == HandleNumber.StartPoint && poly.Points.Count > 0) return poly.Points[0];
            // ^1 is the last point, so with a single point both handles return it.
            if (Shape == PolyShape.Line && handle == HandleNumber.EndPoint && poly.Points.Count > 0) return poly.Points[^1];
            return base.GetHandle(handle);
        }

        public override void MoveHandleTo(IPtCanvas canvas, HandleNumber handle, Point point, SelectMode mode, bool isCtrlDown)
        {
            if (Shape == PolyShape.Line && (handle == HandleNumber.StartPoint || handle == HandleNumber.EndPoint) && poly.Points.Count > 0)
            {
                poly.Points[handle == HandleNumber.StartPoint ? 0 : poly.Points.Count - 1] = point;
                // Ends (0,0) and (10,5), with the end moved to (20,-3), give a box from (0,-3) to
                // (20,0).
                poly.Position = Rectangle.FromLTRB(poly.Points.Min(p => p.X), poly.Points.Min(p => p.Y), poly.Points.Max(p => p.X), poly.Points.Max(p => p.Y));
                Modified();
                return;
            }
            base.MoveHandleTo(canvas, handle, point, mode, isCtrlDown);
        }

        public int PointCount
        {
            get => poly.Points.Count;
            // Shrinking drops points from the end, and growing repeats the last point, or
            // Point.Empty (0,0) when the list is empty: [A,B] set to 4 gives [A,B,B,B].
            set
            {
                while (poly.Points.Count > value) poly.Points.RemoveAt(poly.Points.Count - 1);
                while (poly.Points.Count < value) poly.Points.Add(poly.Points.LastOrDefault());
                Modified();
            }
        }
    }
}
