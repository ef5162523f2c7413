/*
 * Turns off the repeat flag of a wrap-type cable object while this helper lives and turns it back
 * on in Dispose. Only a flag that was set is touched; a null object or a non-wrap cable leaves
 * everything unchanged, and Dispose then does nothing.
 */
using System;
using LibLbx;

namespace LbxViewBase.Wpf.Util;

public sealed class CableWrapObjectResizeHelper : IDisposable
{
    private readonly ICableObj _cableObj;
    private readonly bool _repeat;

    public CableWrapObjectResizeHelper(ICableObj cableObj)
    {
        _cableObj = cableObj;
        var property = _cableObj?.GetProperties();
        if (property != null && property.Type == CableType.Wrap)
        {
            _repeat = property.WrapData.Repeat;
            if (_repeat)
            {
                property.WrapData.Repeat = false;
                _cableObj.SetProperties(property);
            }
        }
    }

    public void Dispose()
    {
        if (_repeat)
        {
            var property = _cableObj.GetProperties();
            property.WrapData.Repeat = true;
            _cableObj.SetProperties(property);
        }
    }
}
