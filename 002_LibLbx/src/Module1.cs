/*
 * Declares the shared static state and the native entry points that code in the Module1 partial
 * class can call. No member here has a managed body, so every call goes into unmanaged code. The
 * entry points cover Win32 services (pointer encoding, critical sections, files, registry,
 * resources, global memory), OLE automation SAFEARRAYs and structured storage, GDI and GDI+, the
 * C++ runtime's exception and error support, and library functions taking ILbx, PrinterInfo and
 * related pointers. Several of these calls work only in pairs or in a fixed order, such as lock
 * and unlock, enter and leave, open and close, or create and destroy.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using b;
using Gdiplus;
using printsdk;
using liblbx;
using lbxcore;
using std;

internal unsafe partial class Module1
{
    /// <summary>
    /// FixedAddressValueType keeps this static at one address for its whole lifetime, so a native
    /// pointer taken to it stays valid. The same attribute is on each field below.
    /// </summary>
    [FixedAddressValueType]
    internal static Progress bjf;

    /// <summary>
    /// Like every field here, it holds its type's default (0, false, or a null pointer) until code
    /// assigns it.
    /// </summary>
    [FixedAddressValueType]
    internal static int bjh;

    [FixedAddressValueType]
    internal static Progress bji;

    [FixedAddressValueType]
    internal static int bjn;

    [FixedAddressValueType]
    internal static Progress bjo;

    [FixedAddressValueType]
    internal static bool bjq;

    [FixedAddressValueType]
    internal static Progress bjr;

    /// <summary>
    /// Because the field's address is fixed, native code can be given its address as a void** and
    /// write a pointer into it.
    /// </summary>
    [FixedAddressValueType]
    internal static void* bkd;

    [FixedAddressValueType]
    internal static int bke;

    /// <summary>
    /// Given a value that EncodePointer produced in this process, returns the original pointer. The
    /// ReliabilityContract allows the call inside a constrained execution region.
    /// SuppressUnmanagedCodeSecurity skips the runtime's stack walk for the unmanaged-code
    /// permission.
    /// </summary>
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
    public static extern void* DecodePointer(void* _Ptr);

    /// <summary>
    /// Scrambles a pointer with a per-process value, so the stored result must go through
    /// DecodePointer before it is called or dereferenced. Test the decoded value for null, not the
    /// encoded one.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    [SecurityCritical]
    [DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
    public static extern void* EncodePointer(void* _Ptr);

    /// <summary>
    /// Fails with an HRESULT error while the array is still locked by SafeArrayAccessData, so
    /// SafeArrayUnaccessData must come first. It returns 0 (S_OK) on success.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern int SafeArrayDestroy(tagSAFEARRAY* p0);

    /// <summary>
    /// p1 is the dimension number, counted from 1. The element count is upper minus lower plus one:
    /// bounds 0 and 9 give 10 elements, and an empty dimension reports upper -1 against lower 0.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern int SafeArrayGetUBound(tagSAFEARRAY* p0, uint p1, int* p2);

    /// <summary>
    /// Cdecl matches the C convention of the runtime helpers named __Cxx*. The Win32 imports here
    /// keep the platform default.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int __CxxQueryExceptionSize();

    /// <summary>
    /// Uses the same 1-based dimension number as SafeArrayGetUBound. A dimension beyond the array's
    /// count returns an error HRESULT.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern int SafeArrayGetLBound(tagSAFEARRAY* p0, uint p1, int* p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern void* dwa(uint p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int __CxxDetectRethrow(void* p0);

    /// <summary>
    /// Each call must follow a matching __CxxRegisterExceptionObject on the same storage, once per
    /// registration.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void __CxxUnregisterExceptionObject(void* p0, int p1);

    /// <summary>
    /// Allocates a whole new array, data included, and writes it to p1. The copy belongs to the
    /// caller and needs its own SafeArrayDestroy.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern int SafeArrayCopy(tagSAFEARRAY* p0, tagSAFEARRAY** p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    /// <summary>
    /// p0 is a UTF-16 name; a null name creates a temporary file. p1 holds the STGM mode flags and
    /// p2 must be 0. The IStorage written to p3 must be released when it is no longer needed.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern int StgCreateDocfile(char* p0, uint p1, uint p2, IStorage** p3);

    /// <summary>
    /// Reads an OLE 1 object from the stream and writes it into the storage p1, such as one made by
    /// StgCreateDocfile. The target device p2 may be null.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern int OleConvertOLESTREAMToIStorage(_OLESTREAM* p0, IStorage* p1, tagDVTARGETDEVICE* p2);

    /// <summary>
    /// Drops the reference held by an exception_ptr slot. Each __ExceptionPtrCopy adds one
    /// reference, and each needs a matching destroy.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void __ExceptionPtrDestroy(void* p0);

    /// <summary>
    /// The block's size is passed along with the pointer.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern void delete(void* p0, uint p1);

    /// <summary>
    /// Copies the exception message data from p0 into p1. When the source owns its text, the copy
    /// gets its own allocation, which __std_exception_destroy frees later.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1);

    /// <summary>
    /// Copies p1 into p0 and adds a reference to the shared exception object.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void __ExceptionPtrCopy(void* p0, void* p1);

    /// <summary>
    /// The @ prefix lets the C# keyword new be used as the method name. The returned memory is
    /// native and not tracked by the GC; it is released through delete.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern void* @new(uint p0);

    /// <summary>
    /// Lowers the lock count raised by SafeArrayAccessData. The data pointer obtained there must
    /// not be used after this call.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern int SafeArrayUnaccessData(tagSAFEARRAY* p0);

    /// <summary>
    /// Registers exception p0 in storage p1 for the length of a catch block. The size of p1 comes
    /// from __CxxQueryExceptionSize.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int __CxxRegisterExceptionObject(void* p0, void* p1);

    /// <summary>
    /// Raises the array's lock count and writes the address of its first element to p1. A locked
    /// array cannot be destroyed, so every successful call needs a matching SafeArrayUnaccessData,
    /// on error paths too.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern int SafeArrayAccessData(tagSAFEARRAY* p0, void** p1);

    /// <summary>
    /// There are two overloads named dwb. The compiler chooses between them by argument count; this
    /// form takes one extra uint.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern void dwb(void* p0, uint p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern void dwb(void* p0);

    /// <summary>
    /// Frees the message only if the data marks it as owned, then clears the data, so a second
    /// destroy does nothing.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void __std_exception_destroy(__std_exception_data* p0);

    /// <summary>
    /// C# char is 16 bits, so every char* parameter in this class carries UTF-16 text; sbyte*
    /// carries 8-bit text. If p3 is -1, the conversion runs through the terminating null and counts
    /// it, so a three-letter string gives 4. If p5 is 0, nothing is written and the call returns
    /// the bytes needed. A return of 0 means failure.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern int WideCharToMultiByte(uint p0, uint p1, char* p2, int p3, sbyte* p4, int p5, sbyte* p6, int* p7);

    /// <summary>
    /// Raises a C++ exception with object p0 and throw information p1; control does not return
    /// normally. It uses StdCall, unlike the Cdecl runtime helpers. A mismatched convention would
    /// unbalance the stack on x86.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    internal static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    /// <summary>
    /// This is the check behind a C++ dynamic_cast. If p4 is zero, a failed cast returns null; if
    /// p4 is nonzero, it raises bad_cast instead.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void* __RTDynamicCast(void* p0, int p1, void* p2, void* p3, int p4);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void dwc(sbyte* p0);

    /// <summary>
    /// Reports an invalid parameter and ends the process; it does not return.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void _invoke_watson(char* p0, char* p1, char* p2, uint p3, uint p4);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern uint __std_mismatch_2(void* p0, void* p1, uint p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void dwd(sbyte* p0);

    /// <summary>
    /// Copies p2 bytes from p1 to p0 and returns p0. It gives the correct result when the ranges
    /// overlap, for example when a buffer is shifted in place.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void* memmove(void* p0, void* p1, uint p2);

    /// <summary>
    /// Writes an independent clone to p1. The caller owns the clone and frees it separately from
    /// the original. The call returns Ok (0) on success.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern Status GdipCloneStringFormat(GpStringFormat* p0, GpStringFormat** p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern Status GdipClonePath(GpPath* p0, GpPath** p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern CutOption dwe(CutOption p0, CutOption p1);

    /// <summary>
    /// ThisCall passes p0 as the C++ this pointer, so dwf, byi and dwg act on the object p0 points
    /// to. On x86, declaring any other convention would misplace the arguments.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal static extern void dwf(DatabasePrintSettings* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal static extern DatabaseRecord* byi(DatabaseRecord* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    internal static extern void dwg(DatabaseRecord* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern st* dwh(st* p0, fv* p1, uint p2);

    /// <summary>
    /// p0 is the element VARTYPE, p1 the number of dimensions, and p2 an array of p1 bounds. One
    /// bound with count 10 and lower index 0 gives indices 0 through 9. Returns null on failure;
    /// the array is freed with SafeArrayDestroy.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern tagSAFEARRAY* SafeArrayCreate(ushort p0, uint p1, tagSAFEARRAYBOUND* p2);

    /// <summary>
    /// Returns 0 once the lock count reaches zero. Only a 0 return together with a nonzero last
    /// error means failure.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern int GlobalUnlock(void* p0);

    /// <summary>
    /// U1 reads the result as a one-byte C++ bool. The default marshaling would read a four-byte
    /// BOOL, and stray upper bytes could turn false into true. Every bool-returning import here
    /// uses U1.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool dwi(fv* p0, ILbx.SerializeOperation p1, PrinterInfo* p2);

    /// <summary>
    /// This is the only dwj overload taking an ILbx*. The other two take an fv* with a
    /// SerializeOperation and a PrinterInfo*, and one of those also takes an IPtCanvas*. The
    /// compiler resolves by pointer type.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool dwj(ILbx* p0, void** p1, IPtCanvas* p2, uint p3);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool dwj(fv* p0, void** p1, IPtCanvas* p2, ILbx.SerializeOperation p3, PrinterInfo* p4, uint p5);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool dwj(fv* p0, void** p1, ILbx.SerializeOperation p2, PrinterInfo* p3, uint p4);

    /// <summary>
    /// The two dwk forms each take one more uint than the matching dwj form, and they are chosen
    /// the same way.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool dwk(ILbx* p0, void** p1, IPtCanvas* p2, uint p3, uint p4);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool dwk(fv* p0, void** p1, IPtCanvas* p2, ILbx.SerializeOperation p3, PrinterInfo* p4, uint p5, uint p6);

    /// <summary>
    /// Returns a pointer for the handle and raises its lock count, or null on failure. Each
    /// successful lock needs a GlobalUnlock.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern void* GlobalLock(void* p0);

    /// <summary>
    /// Returns null on success and the handle itself on failure, so a non-null result means the
    /// memory is still allocated.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern void* GlobalFree(void* p0);

    /// <summary>
    /// The result can exceed the size requested at allocation, because the block may be rounded up.
    /// Zero signals failure.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern uint GlobalSize(void* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool dwl(ILbx* p0);

    /// <summary>
    /// The dwm overloads take either an fv* or a PrinterInfo*; both return an IPrinter*.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern IPrinter* dwm(fv* p0);

    /// <summary>
    /// dwn and dwo have exactly the same signature, so putting one name in place of the other still
    /// compiles. Only the name selects the entry point.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool dwn(fv* p0, fv* p1, fv* p2, fv* p3);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool dwo(fv* p0, fv* p1, fv* p2, fv* p3);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern IModelInformation* dwp(char* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void dwq();

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool dwr(int p0, fv* p1, fv* p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool dwr(fv* p0, fv* p1, fv* p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool dws(adn* p0);

    /// <summary>
    /// No thread may own the section when it is deleted. Before it can be entered again, it must be
    /// reinitialized.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

    /// <summary>
    /// Must run once before any Enter or Leave on this structure.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern void InitializeCriticalSection(_RTL_CRITICAL_SECTION* p0);

    /// <summary>
    /// Must be called by the owning thread once for each Enter. A thread that entered twice stays
    /// the owner until it has left twice.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern void LeaveCriticalSection(_RTL_CRITICAL_SECTION* p0);

    /// <summary>
    /// Blocks until the calling thread owns the section. If the owner enters again, the call does
    /// not block but adds to the count.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern void EnterCriticalSection(_RTL_CRITICAL_SECTION* p0);

    /// <summary>
    /// Returns a Win32 error code, 0 on success, instead of setting the last error.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern int RegCloseKey(HKEY__* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool dwt(fv* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool dwu(char* p0, lu* p1, int p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern CutOption dwv(fv* p0, short p1);

    /// <summary>
    /// Returns nonzero on success. Close each handle only once, because a closed handle value may
    /// be reused.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern int CloseHandle(void* p0);

    /// <summary>
    /// On failure this returns INVALID_HANDLE_VALUE (all bits set), not null, so a null check
    /// misses it. p1 is the access mask, p2 the share mode and p4 the creation disposition.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern void* CreateFileW(char* p0, uint p1, uint p2, _SECURITY_ATTRIBUTES* p3, uint p4, uint p5, void* p6);

    /// <summary>
    /// Returns the error code directly, 0 on success, and only then writes the key to p4. That key
    /// must be closed with RegCloseKey.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern int RegOpenKeyExW(HKEY__* p0, char* p1, uint p2, uint p3, HKEY__** p4);

    /// <summary>
    /// p5 holds the buffer size in bytes on input and the value's size on output. With a null p4
    /// the call only reports the size. String sizes count two bytes per character, and the stored
    /// text may have no terminating null.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern int RegQueryValueExW(HKEY__* p0, char* p1, uint* p2, uint* p3, byte* p4, uint* p5);

    /// <summary>
    /// Writes the full 64-bit size to p1. A nonzero return means success.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern int GetFileSizeEx(void* p0, _LARGE_INTEGER* p1);

    /// <summary>
    /// p4 is the buffer size in bytes and p5 receives the number needed. If the buffer is too
    /// small, the call returns 0 with ERROR_INSUFFICIENT_BUFFER. A null p0 means the local machine.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern int GetPrinterDriverDirectoryW(char* p0, char* p1, uint p2, byte* p3, uint p4, uint* p5);

    /// <summary>
    /// Writes the number of bytes read to p3, which can be less than p2. At end of file the call
    /// succeeds with a count of 0, so a read loop must stop on that zero.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern int ReadFile(void* p0, void* p1, uint p2, uint* p3, _OVERLAPPED* p4);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int dww(_MULTICOLOR_MEDIA_INFO* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int dwx(aai* p0);

    /// <summary>
    /// Computes p0 × p1 / p2 with a 64-bit intermediate and rounds the result: 300 × 72 / 96 gives
    /// 225. It returns -1 if p2 is 0 or the result overflows, which looks the same as a real result
    /// of -1.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern int MulDiv(int p0, int p1, int p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern IPrinter* dwm(PrinterInfo* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern PrintResult* dwy(PrintResult* p0, ILbx* p1, LbxPrintSettings* p2, DatabasePrintSettings* p3, ale* p4);

    /// <summary>
    /// If p3 is -1, the terminating null is included. If p5 is 0, the call returns the UTF-16
    /// characters needed, not bytes, and writes nothing.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern int MultiByteToWideChar(uint p0, uint p1, sbyte* p2, int p3, char* p4, int p5);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void* dwz(IPtObj* p0, uint* p1, int p2, int p3);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern ITransferService* dxa(PrinterInfo* p0);

    /// <summary>
    /// The right and bottom edges are excluded: left 0 and right 10 paint columns 0 through 9. The
    /// brush is not freed by this call.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern int FillRect(HDC__* p0, tagRECT* p1, HBRUSH__* p2);

    /// <summary>
    /// An object still selected into a DC must not be deleted.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern int DeleteObject(void* p0);

    /// <summary>
    /// p0 is a COLORREF in the form 0x00BBGGRR, so pure red is 0x000000FF. Returns null on failure;
    /// each brush needs a later DeleteObject.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern HBRUSH__* CreateSolidBrush(uint p0);

    /// <summary>
    /// Converts p2 points in place using the DC's current mapping mode and transform.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern int DPtoLP(HDC__* p0, tagPOINT* p1, int p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern api* dxb(api* p0, fx* p1, fx* p2, fx* p3);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern lx* dxc(lx* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void dxd(fv* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool dxe(fv* p0, fv* p1, fv* p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void dxf();

    /// <summary>
    /// A null name returns the executable's handle. That handle is not reference-counted and is
    /// never freed.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern HINSTANCE__* GetModuleHandleW(char* p0);

    /// <summary>
    /// Copies the string into p2, truncated to p3 characters including the null, and returns the
    /// length without the null. If p3 is 0, the call instead stores a pointer to the read-only
    /// text, which has no terminator.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern int LoadStringW(HINSTANCE__* p0, uint p1, char* p2, int p3);

    /// <summary>
    /// This is the first step of a fixed order: FindResourceW, then LoadResource, then LockResource
    /// for the data and SizeofResource for its length. It returns null if the resource is not
    /// found.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern HRSRC__* FindResourceW(HINSTANCE__* p0, char* p1, char* p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern void* LoadResource(HINSTANCE__* p0, HRSRC__* p1);

    /// <summary>
    /// Returns the address of the calling thread's errno.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int* _errno();

    /// <summary>
    /// Only returns a pointer to the data, which stays valid while the module is loaded. There is
    /// no unlock call.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern void* LockResource(void* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void _invalid_parameter_noinfo();

    /// <summary>
    /// Resource data need not end in a null, so this byte count is what bounds any read.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern uint SizeofResource(HINSTANCE__* p0, HRSRC__* p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    /// <summary>
    /// Returns the address of a per-thread slot in the C++ runtime; __current_exception does the
    /// same for the exception itself.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void** __current_exception_context();

    /// <summary>
    /// Calls the installed terminate handler, which is abort by default. It does not return.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void terminate();

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void** __current_exception();

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern void* _getFiberPtrId();

    /// <summary>
    /// Runs exit-time cleanup such as atexit functions, then returns instead of ending the process.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void _cexit();

    /// <summary>
    /// Suspends the thread for at least p0 milliseconds. A value of 0 gives up the rest of the time
    /// slice.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint = "", SetLastError = true)]
    internal static extern void Sleep(uint p0);

    /// <summary>
    /// Ends the process abnormally without running atexit handlers.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void abort();

    /// <summary>
    /// Must run before any function that checks the stack cookie is entered; otherwise those
    /// functions fail their check on return.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern void __security_init_cookie();
}
