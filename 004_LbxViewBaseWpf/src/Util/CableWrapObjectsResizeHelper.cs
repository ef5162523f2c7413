/*
 * Creates one repeat-flag helper per cable object as soon as it is constructed. Dispose then
 * restores the flags of all of them in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LibLbx;

namespace LbxViewBase.Wpf.Util;

public sealed class CableWrapObjectsResizeHelper : IDisposable
{
    private readonly List<CableWrapObjectResizeHelper> _objs;

    public CableWrapObjectsResizeHelper(IEnumerable<ICableObj> ptObjs)
    {
        _objs = ptObjs.Select((obj) => new CableWrapObjectResizeHelper(obj)).ToList();
    }

    public void Dispose()
    {
        foreach (var helper in _objs)
        {
            helper.Dispose();
        }
    }
}
