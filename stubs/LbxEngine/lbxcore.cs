// Stands in for the native label engine's lbxcore object types (the C++ document, object and
// canvas interfaces 002's wrappers point at) and the native cable data structs that 002 writes
// byte by byte. The object types hold no state yet; "LibLbx part 2" gives them their work.
using System.Runtime.InteropServices;

namespace lbxcore
{
    public class ILbx { }
    public class IPtObj { }
    public class IPtCanvas { }
    public class IArrangeObj : IPtObj { }
    public class IBcdObj : IPtObj { }
    public class IBitmapObj : IPtObj { }
    public class IBkgrObj : IPtObj { }
    public class ICableObj : IPtObj { }
    public class ICalendarObj : IPtObj { }
    public class IClipartObj : IPtObj { }
    public class IDateTimeObj : IPtObj { }
    public class IFrameObj : IPtObj { }
    public class IGrpObj : IPtObj { }
    public class ITableObj : IPtObj { }

    // Native layouts of the cable data; sizes as 002's Native() methods write them.
    [StructLayout(LayoutKind.Sequential, Size = 4)] public struct _DiecutFlagLabelData { }
    [StructLayout(LayoutKind.Sequential, Size = 5)] public struct _FacePlateData { }
    [StructLayout(LayoutKind.Sequential, Size = 12)] public struct _FlagData { }
    [StructLayout(LayoutKind.Sequential, Size = 2)] public struct _GeneralData { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] public struct _HeatShrinkData { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] public struct _PVCTubeData { }
    [StructLayout(LayoutKind.Sequential, Size = 12)] public struct _PunchDownData { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] public struct _SelfLamiData { }
    [StructLayout(LayoutKind.Sequential, Size = 14)] public struct _WrapData { }
}
