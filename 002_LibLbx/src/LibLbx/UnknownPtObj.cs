/*
 * Wraps an engine object with no more specific wrapper and keeps a reference to it.
 */
#nullable enable
namespace LibLbx;

internal sealed class UnknownPtObj : PtObj
{
    internal lbxcore.IPtObj unknown_ptobj;

    public UnknownPtObj(lbxcore.IPtObj ptObj)
        : base(ptObj)
    {
        unknown_ptobj = ptObj;
    }
}
