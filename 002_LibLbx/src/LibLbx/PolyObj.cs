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
            if (isShorten && poly.Points.Count > 1) poly.Points.RemoveAt(poly.Points.Count - 1);
            poly.Add(point);
            Modified();
        }

        public Point GetPoint(int index) => poly.Points[index];

        public int PointCount
        {
            get => poly.Points.Count;
            set
            {
                while (poly.Points.Count > value) poly.Points.RemoveAt(poly.Points.Count - 1);
                while (poly.Points.Count < value) poly.Points.Add(poly.Points.LastOrDefault());
                Modified();
            }
        }
    }
}
