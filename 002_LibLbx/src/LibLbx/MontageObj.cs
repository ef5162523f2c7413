/*
 * Wraps an engine montage object, keeping a typed reference beside the one given to the PtObj
 * base.
 */
namespace LibLbx
{
    /******** MontageObj **********/
    internal sealed class MontageObj : PtObj, IMontageObj
    {
        internal lbxcore.IMontageObj montage;

        public MontageObj(lbxcore.IMontageObj montageObj)
            : base(montageObj)
        {
            montage = montageObj;
        }
    }
}
