/*
 * Wraps an engine lbxcore.IPictObj, keeping a typed reference beside the one passed to the PtObj
 * base.
 */
namespace LibLbx
{
    /******** PictObj **********/
    internal sealed class PictObj : PtObj, IPictObj
    {
        internal lbxcore.IPictObj pict;

        public PictObj(lbxcore.IPictObj pictObj)
            : base(pictObj)
        {
            pict = pictObj;
        }
    }
}
