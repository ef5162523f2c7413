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

        public RectShape Shape
        {
            get => (RectShape)rect.Shape;
            set { rect.Shape = (int)value; Modified(); }
        }
    }
}
