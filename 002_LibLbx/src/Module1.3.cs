partial class Module1
{
	/// <summary>
	/// Identity pass-through that returns the same pointer-to-pointer it is given; dbq and dbr
	/// below do the same for their own element types.
	/// </summary>
	internal static unsafe std.abi** dbp(std.abi** _Arg)
	{
		return _Arg;
	}

	internal static unsafe std.abg** dbq(std.abg** _Arg)
	{
		return _Arg;
	}

	internal static unsafe std.abe** dbr(std.abe** _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Swaps in a new pointer and returns the old one. Both slots are read and written as 4-byte
	/// ints, so this assumes 32-bit pointers; dbt and dbu repeat it for other types.
	/// </summary>
	internal static unsafe std.abi* dbs(std.abi** _Val, void** _New_val)
	{
		var result = *(int*)_Val;
		*(int*)_Val = *(int*)_New_val;
		return (std.abi*)result;
	}

	internal static unsafe std.abg* dbt(std.abg** _Val, void** _New_val)
	{
		var result = *(int*)_Val;
		*(int*)_Val = *(int*)_New_val;
		return (std.abg*)result;
	}

	internal static unsafe std.abe* dbu(std.abe** _Val, void** _New_val)
	{
		var result = *(int*)_Val;
		*(int*)_Val = *(int*)_New_val;
		return (std.abe*)result;
	}

	/// <summary>
	/// Largest element count for 60-byte elements: 71582788 * 60 = 4294967280, which still fits in
	/// a 32-bit unsigned size, while one more element would wrap.
	/// </summary>
	internal static unsafe uint dbv(std.aaj* A_0)
	{
		return 71582788u;
	}

	/// <summary>
	/// Frees an array of _Count 60-byte elements. For blocks of 4096 bytes or more, the 4 bytes
	/// just before _Ptr hold the address of the underlying allocation. The size grows by 35 to
	/// match that larger block, and the gap must be at most 35 bytes (4 + 31), otherwise
	/// _invoke_watson is called. Example: 100 elements are 6000 bytes, so 6035 bytes are freed from
	/// the stored address.
	/// </summary>
	internal static unsafe void dbw(std.aaj* p, std.abe* _Ptr, uint _Count)
	{
		var num = _Count * 60u;
		void* ptr = _Ptr;
		if (num >= 4096u)
		{
			num += 35u;
			uint num2 = *(uint*)((byte*)_Ptr - 4);
			if ((nuint)((nint)_Ptr - (int)num2 - 4) <= (nuint)31u)
			{
				ptr = (void*)num2;
			}
			else
			{
				_invoke_watson(null, null, null, 0u, 0u);
			}
		}
		delete(ptr, num);
	}

	/// <summary>
	/// Largest count for 36-byte elements: 119304647 * 36 = 4294967292, just under the 32-bit
	/// limit.
	/// </summary>
	internal static unsafe uint dbx(std.aal* A_0)
	{
		return 119304647u;
	}

	/// <summary>
	/// Same release scheme as dbw, but with 36-byte elements.
	/// </summary>
	internal static unsafe void dby(std.aal* p, std.abg* _Ptr, uint _Count)
	{
		var num = _Count * 36u;
		void* ptr = _Ptr;
		if (num >= 4096u)
		{
			num += 35u;
			uint num2 = *(uint*)((byte*)_Ptr - 4);
			if ((nuint)((nint)_Ptr - (int)num2 - 4) <= (nuint)31u)
			{
				ptr = (void*)num2;
			}
			else
			{
				_invoke_watson(null, null, null, 0u, 0u);
			}
		}
		delete(ptr, num);
	}

	/// <summary>
	/// Largest count for 12-byte elements: 357913941 * 12 = 4294967292.
	/// </summary>
	internal static unsafe uint dbz(std.aaq* A_0)
	{
		return 357913941u;
	}

	/// <summary>
	/// Same release scheme as dbw, but with 12-byte elements; 400 elements (4800 bytes) take the
	/// stored-address path.
	/// </summary>
	internal static unsafe void dca(std.aaq* p, std.abi* _Ptr, uint _Count)
	{
		var num = _Count * 12u;
		void* ptr = _Ptr;
		if (num >= 4096u)
		{
			num += 35u;
			uint num2 = *(uint*)((byte*)_Ptr - 4);
			if ((nuint)((nint)_Ptr - (int)num2 - 4) <= (nuint)31u)
			{
				ptr = (void*)num2;
			}
			else
			{
				_invoke_watson(null, null, null, 0u, 0u);
			}
		}
		delete(ptr, num);
	}

	internal static unsafe void* @new(uint __unnamed000, void* _Where, cq.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	internal static unsafe void* @new(uint __unnamed000, void* _Where, w.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	/// <summary>
	/// Moves ownership of the held ILbx pointer from _Right into p and zeroes _Right. The zeroing
	/// stops both holders from later releasing the same object.
	/// </summary>
	internal static unsafe std.st* bzc(std.st* p, std.st* _Right)
	{
		var val = *(int*)_Right;
		*(int*)_Right = 0;
		*(int*)p = val;
		return p;
	}

	/// <summary>
	/// Returns the raw ILbx pointer held in the first slot without giving up ownership.
	/// </summary>
	internal static unsafe lbxcore.ILbx* dcd(std.st* p)
	{
		return (lbxcore.ILbx*)*(int*)p;
	}

	/// <summary>
	/// Takes ownership of the pointer *r by copying it into p's only slot; _Val1 is not read.
	/// </summary>
	internal static unsafe std.sw* dce(std.sw* p, std._One_then_variadic_args_t __unnamed000, std.sx* _Val1, lbxcore.ILbx** r)
	{
		*(int*)p = *(int*)r;
		return p;
	}

	internal static unsafe std.sx* dcf(std.st* p)
	{
		return (std.sx*)p;
	}

	internal static unsafe lbxcore.ILbx** dcg(lbxcore.ILbx** _Arg)
	{
		return _Arg;
	}

	internal static unsafe void* @new(uint __unnamed000, void* _Where, m.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	internal static unsafe void* @new(uint __unnamed000, void* _Where, dn.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	/// <summary>
	/// Iterator inequality: two positions differ when their stored node addresses differ.
	/// </summary>
	[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool dck(std.adm* p, std.adm* _Right)
	{
		return !(*(int*)p == *(int*)_Right);
	}

	/// <summary>
	/// The element payload sits 8 bytes into a list node, after its two 4-byte link fields, so the
	/// PrinterInfo is returned at node + 8.
	/// </summary>
	internal static unsafe printsdk.PrinterInfo* dcm(std.adm* p)
	{
		return (printsdk.PrinterInfo*)(*(int*)p + 8);
	}

	/// <summary>
	/// Copies the list's head (sentinel) node address into r, producing an iterator at that node.
	/// </summary>
	internal static unsafe std.ado* dcn(std.adn* p, std.ado* r)
	{
		*(int*)r = *(int*)p;
		return r;
	}

	internal static unsafe void dcp(std.adn* p)
	{
		dcy(p);
	}

	/// <summary>
	/// Builds an empty list: zeroes the head pointer and the count, then dcx allocates the sentinel
	/// node.
	/// </summary>
	internal static unsafe std.adn* dcq(std.adn* p)
	{
		*(int*)p = 0;
		*(int*)((byte*)p + 4) = 0;
		dcx(p);
		return p;
	}

	/// <summary>
	/// Wraps a node pointer as an iterator; the list argument A_1 is ignored.
	/// </summary>
	internal static unsafe std.ado* dcr(std.ado* p, std.adp* A_0, std.adq* A_1)
	{
		*(int*)p = (int)A_0;
		return p;
	}

	internal static unsafe std.adm* dcs(std.adm* p, std.adp* A_0, std.adq* A_1)
	{
		*(int*)p = (int)A_0;
		return p;
	}

	internal static unsafe std.adq* dct(std.adq* _Val)
	{
		return _Val;
	}

	internal static unsafe std.ads* dcu(std.ads* p, std._Zero_then_variadic_args_t A_0)
	{
		*(int*)p = 0;
		*(int*)((byte*)p + 4) = 0;
		return p;
	}

	internal static unsafe std.adt* dcv(std.adt* p, std.adp* _Pnode, std.adq* _Plist)
	{
		*(int*)p = (int)_Pnode;
		return p;
	}

	/// <summary>
	/// Iterator equality by node address; dck is its negation.
	/// </summary>
	[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool dcw(std.adm* p, std.adm* _Right)
	{
		return *(int*)p == *(int*)_Right;
	}

	/// <summary>
	/// Allocates one 80-byte node and points both of its link fields at itself. This self-loop is
	/// how an empty circular list looks, so a walk from the sentinel ends straight away.
	/// </summary>
	internal static unsafe void dcx(std.adn* p)
	{
		var ptr = @new(80u);
		*(int*)ptr = (int)ptr;
		*(int*)((byte*)ptr + 4) = (int)ptr;
		*(int*)p = (int)ptr;
	}

	internal static unsafe void dda(std.adp** _Obj, std.adp** p)
	{
		*(int*)_Obj = *(int*)p;
	}

	/// <summary>
	/// Frees a single 80-byte list node; the allocator argument is unused.
	/// </summary>
	internal static unsafe void ddc(std.adu* _Al, std.adp* _Ptr)
	{
		delete(_Ptr, 80u);
	}

	internal static unsafe std.adq* ddd(std.adq* p)
	{
		*(int*)p = 0;
		*(int*)((byte*)p + 4) = 0;
		return p;
	}

	/// <summary>
	/// Allocates room for _Count 80-byte nodes. Counts above 53687091 (53687091 * 80 = 4294967280)
	/// go to bnb before the multiply can wrap. A size of zero gives null, 4096 bytes or more go
	/// through bpq, and smaller sizes use plain new.
	/// </summary>
	internal static unsafe std.adp* dde(std.adu* p, uint _Count)
	{
		if (_Count > 53687091u)
		{
			bnb();
		}
		var num = _Count * 80u;
		void* ptr;
		if (num == 0u)
		{
			ptr = null;
		}
		else if (num >= 4096u)
		{
			ptr = bpq(num);
		}
		else
		{
			ptr = @new(num);
		}
		return (std.adp*)ptr;
	}

	internal static unsafe std.adu* ddf(std.adu* p)
	{
		return p;
	}

	internal static unsafe std.adu* ddg(std.adn* p)
	{
		return (std.adu*)p;
	}

	internal static unsafe std.adp** ddh(std.adp** _Val)
	{
		return _Val;
	}

	internal static unsafe std.adp** ddi(std.adp** _Arg)
	{
		return _Arg;
	}

	internal static unsafe void ddk(std.adp** _Obj)
	{
	}

	/// <summary>
	/// Byte size for _Count 80-byte nodes, with the same overflow limit as dde.
	/// </summary>
	internal static uint ddl(uint _Count)
	{
		if (_Count > 53687091u)
		{
			bnb();
		}
		return _Count * 80u;
	}

	internal static unsafe std.adu* ddm(std.ads* p)
	{
		return (std.adu*)p;
	}

	/// <summary>
	/// Frees a block of _Count 80-byte nodes, undoing the large-block path of dde in the same way
	/// as dbw.
	/// </summary>
	internal static unsafe void ddn(std.adu* _Al, std.adp* _Ptr, uint _Count)
	{
		var num = _Count * 80u;
		void* ptr = _Ptr;
		if (num >= 4096u)
		{
			num += 35u;
			uint num2 = *(uint*)((byte*)_Ptr - 4);
			if ((nuint)((nint)_Ptr - (int)num2 - 4) <= (nuint)31u)
			{
				ptr = (void*)num2;
			}
			else
			{
				_invoke_watson(null, null, null, 0u, 0u);
			}
		}
		delete(ptr, num);
	}

	internal static unsafe printsdk.PrinterInfo* ddo(printsdk.PrinterInfo* _Val)
	{
		return _Val;
	}

	internal static unsafe void* @new(uint __unnamed000, void* _Where, eb.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	internal static unsafe void* @new(uint __unnamed000, void* _Where, d.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	/// <summary>
	/// Initializes the critical section that sits at the start of the wrapper; it must run before
	/// any lock or delete call on it.
	/// </summary>
	internal static unsafe LibLbx.CriticalSectionWrapper* ddr(LibLbx.CriticalSectionWrapper* p)
	{
		InitializeCriticalSection((_RTL_CRITICAL_SECTION*)p);
		return p;
	}

	/// <summary>
	/// Releases the OS resources of the critical section. No thread may hold or wait on it when
	/// this runs.
	/// </summary>
	internal static unsafe void dds(LibLbx.CriticalSectionWrapper* p)
	{
		DeleteCriticalSection((_RTL_CRITICAL_SECTION*)p);
	}

	internal static unsafe _RTL_CRITICAL_SECTION* ddt(LibLbx.CriticalSectionWrapper* p)
	{
		return (_RTL_CRITICAL_SECTION*)p;
	}

	/// <summary>
	/// Lock-guard constructor. It records the wrapper so that ddv can later leave the same section,
	/// then enters it and blocks until the lock is acquired.
	/// </summary>
	internal static unsafe LibLbx.CriticalSectionLockGuard* ddu(LibLbx.CriticalSectionLockGuard* p, LibLbx.CriticalSectionWrapper* cs)
	{
		*(int*)p = (int)cs;
		EnterCriticalSection((_RTL_CRITICAL_SECTION*)cs);
		return p;
	}

	/// <summary>
	/// Lock-guard destructor: leaves the section recorded by ddu. It must pair one-to-one with ddu
	/// on the same thread.
	/// </summary>
	internal static unsafe void ddv(LibLbx.CriticalSectionLockGuard* p)
	{
		LeaveCriticalSection((_RTL_CRITICAL_SECTION*)*(int*)p);
	}

	/// <summary>
	/// Creates the shared critical section stored in bet. The 24-byte block is freed in the finally
	/// only if the try did not finish, for example when initialization throws. If new returns null,
	/// bet becomes null.
	/// </summary>
	internal unsafe static void ddy()
	{
		var ptr = (LibLbx.CriticalSectionWrapper*)@new(24u);
		var flag = false;
		LibLbx.CriticalSectionWrapper* ptr2;
		try
		{
			if (ptr != null)
			{
				InitializeCriticalSection((_RTL_CRITICAL_SECTION*)ptr);
				ptr2 = ptr;
			}
			else
			{
				ptr2 = null;
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				delete(ptr, 24u);
			}
		}
		bet = ptr2;
	}

	/// <summary>
	/// Tears down bet: deletes the section, frees its 24 bytes and clears the field. Because the
	/// field is cleared, a second call does nothing.
	/// </summary>
	internal unsafe static void ddz()
	{
		var ptr = bet;
		if (ptr != null)
		{
			DeleteCriticalSection((_RTL_CRITICAL_SECTION*)ptr);
			delete(ptr, 24u);
		}
		bet = null;
	}

	/// <summary>
	/// Destroys the section; when bit 0 of A_0 is set, it also frees the 24-byte wrapper. The same
	/// pointer is returned either way.
	/// </summary>
	internal static unsafe void* dea(LibLbx.CriticalSectionWrapper* p, uint A_0)
	{
		DeleteCriticalSection((_RTL_CRITICAL_SECTION*)p);
		if ((A_0 & 1) != 0)
		{
			delete(p, 24u);
		}
		return p;
	}

	internal static unsafe void* @new(uint __unnamed000, void* _Where, dx.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	/// <summary>
	/// Same create-with-rollback sequence as ddy, storing the section in bex.
	/// </summary>
	internal unsafe static void dee()
	{
		var ptr = (LibLbx.CriticalSectionWrapper*)@new(24u);
		var flag = false;
		LibLbx.CriticalSectionWrapper* ptr2;
		try
		{
			if (ptr != null)
			{
				InitializeCriticalSection((_RTL_CRITICAL_SECTION*)ptr);
				ptr2 = ptr;
			}
			else
			{
				ptr2 = null;
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				delete(ptr, 24u);
			}
		}
		bex = ptr2;
	}

	/// <summary>
	/// Tears down bex; safe to repeat because the field ends up null.
	/// </summary>
	internal unsafe static void def()
	{
		var ptr = bex;
		if (ptr != null)
		{
			DeleteCriticalSection((_RTL_CRITICAL_SECTION*)ptr);
			delete(ptr, 24u);
		}
		bex = null;
	}

	internal static unsafe void* @new(uint __unnamed000, void* _Where, v.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	/// <summary>
	/// Same create-with-rollback sequence as ddy, storing the section in bfa.
	/// </summary>
	internal unsafe static void deh()
	{
		var ptr = (LibLbx.CriticalSectionWrapper*)@new(24u);
		var flag = false;
		LibLbx.CriticalSectionWrapper* ptr2;
		try
		{
			if (ptr != null)
			{
				InitializeCriticalSection((_RTL_CRITICAL_SECTION*)ptr);
				ptr2 = ptr;
			}
			else
			{
				ptr2 = null;
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				delete(ptr, 24u);
			}
		}
		bfa = ptr2;
	}

	/// <summary>
	/// Tears down bfa and clears the field.
	/// </summary>
	internal unsafe static void dei()
	{
		var ptr = bfa;
		if (ptr != null)
		{
			DeleteCriticalSection((_RTL_CRITICAL_SECTION*)ptr);
			delete(ptr, 24u);
		}
		bfa = null;
	}

	internal static unsafe void* @new(uint __unnamed000, void* _Where, cn.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	/// <summary>
	/// Sets the three colour bytes to zero.
	/// </summary>
	internal static unsafe printsdk.PrintSdkRgb* dej(printsdk.PrintSdkRgb* p)
	{
		*(sbyte*)p = 0;
		*(sbyte*)((byte*)p + 1) = 0;
		*(sbyte*)((byte*)p + 2) = 0;
		return p;
	}

	/// <summary>
	/// Copies the three colour bytes from A_0 into p.
	/// </summary>
	internal static unsafe printsdk.PrintSdkRgb* etk(printsdk.PrintSdkRgb* p, printsdk.PrintSdkRgb* A_0)
	{
		*(byte*)p = *(byte*)A_0;
		*(byte*)((byte*)p + 1) = *(byte*)((byte*)A_0 + 1);
		*(byte*)((byte*)p + 2) = *(byte*)((byte*)A_0 + 2);
		return p;
	}

	/// <summary>
	/// The vector keeps first, last and end pointers at offsets 0, 4 and 8, and each element is 3
	/// bytes. Element _Pos is therefore at first + 3 * _Pos; for example, position 5 is 15 bytes
	/// in. No bounds check is made.
	/// </summary>
	internal static unsafe printsdk.PrintSdkRgb* deq(std.afo* p, uint _Pos)
	{
		return (printsdk.PrintSdkRgb*)((int)(_Pos * 3u) + *(int*)p);
	}

	/// <summary>
	/// Element count is (last - first) / 3; a 12-byte used range holds 4 entries.
	/// </summary>
	internal static unsafe uint der(std.afo* p)
	{
		return (uint)((*(int*)((byte*)p + 4) - *(int*)p) / 3);
	}

	/// <summary>
	/// Copy assignment. Self-assignment returns early, so dey never copies a buffer onto itself.
	/// </summary>
	internal static unsafe std.afo* des(std.afo* p, std.afo* _Right)
	{
		if (p == _Right)
		{
			return p;
		}
		dey(p, (printsdk.PrintSdkRgb*)*(int*)_Right, (uint)((*(int*)((byte*)_Right + 4) - *(int*)_Right) / 3));
		return p;
	}

	internal static unsafe void det(std.afo* p, printsdk.PrintSdkRgb* _Val)
	{
		dez(p, _Val);
	}

	internal static unsafe void deu(std.afo* p)
	{
		dfg(p);
	}

	/// <summary>
	/// Copy constructor: starts with all three pointers zeroed, then dfb fills p from _Right's size
	/// and its begin/end pointers.
	/// </summary>
	[global::System.Runtime.CompilerServices.SpecialName]
	internal static unsafe std.afo* dev(std.afo* p, std.afo* _Right)
	{
		*(int*)p = 0;
		*(int*)((byte*)p + 4) = 0;
		*(int*)((byte*)p + 8) = 0;
		dfb(p, (uint)((*(int*)((byte*)_Right + 4) - *(int*)_Right) / 3), (printsdk.PrintSdkRgb**)(void*)_Right, (printsdk.PrintSdkRgb**)((byte*)_Right + 4));
		return p;
	}

	internal static unsafe std.afo* dev(std.afo* p)
	{
		*(int*)p = 0;
		*(int*)((byte*)p + 4) = 0;
		*(int*)((byte*)p + 8) = 0;
		return p;
	}

	internal static unsafe std.afo* dew(std.afo* _Val)
	{
		return _Val;
	}

	internal static unsafe void dex(std.afp* _Left, std.afp* _Right)
	{
	}

	/// <summary>
	/// Replaces the contents with _Newsize elements from _First. If the request is larger than
	/// capacity, dfz drops the old buffer and allocates a larger one, and dfj writes every element.
	/// If it fits but is larger than the current size, the first num elements are overwritten in
	/// place and only the rest are appended at last. Otherwise last is pulled back. Example:
	/// capacity 10, size 4, new size 6 overwrites 4 elements and appends 2.
	/// </summary>
	internal static unsafe void dey(std.afo* p, printsdk.PrintSdkRgb* _First, uint _Newsize)
	{
		if (_Newsize > (uint)((*(int*)((byte*)p + 8) - *(int*)p) / 3))
		{
			dfz(p, _Newsize);
			*(int*)((byte*)p + 4) = (int)dfj(_First, _Newsize, (printsdk.PrintSdkRgb*)*(int*)p, (std.afp*)p);
			return;
		}
		var num = (uint)((*(int*)((byte*)p + 4) - *(int*)p) / 3);
		if (_Newsize > num)
		{
			memmove((void*)*(int*)p, _First, num * 3u);
			_First = (printsdk.PrintSdkRgb*)((byte*)_First + num * 3u);
			*(int*)((byte*)p + 4) = (int)dfj(_First, _Newsize - num, (printsdk.PrintSdkRgb*)*(int*)((byte*)p + 4), (std.afp*)p);
			return;
		}
		var ptr = (int)(_Newsize * 3u) + *(int*)p;
		memmove((void*)*(int*)p, _First, _Newsize * 3u);
		*(int*)((byte*)p + 4) = ptr;
	}

	internal static unsafe std.afq* dfa(std.afq* p, std._One_then_variadic_args_t __unnamed000, std.afp* _Val1)
	{
		*(int*)p = 0;
		*(int*)((byte*)p + 4) = 0;
		*(int*)((byte*)p + 8) = 0;
		return p;
	}

	internal static unsafe std.afq* dfc(std.afq* p, std._Zero_then_variadic_args_t A_0)
	{
		*(int*)p = 0;
		*(int*)((byte*)p + 4) = 0;
		*(int*)((byte*)p + 8) = 0;
		return p;
	}

	internal static unsafe std.afp* dfe(std.afp* p, std.afp* _Al)
	{
		return p;
	}

	internal static unsafe std.afp* dff(std.afo* p)
	{
		return (std.afp*)p;
	}

	internal static unsafe std.afp* etl(std.afo* p)
	{
		return (std.afp*)p;
	}

	/// <summary>
	/// Frees the buffer and resets first, last and end to zero. The size freed comes from capacity
	/// (end - first), not from the used size, because that is how much was allocated.
	/// </summary>
	internal unsafe static void dfg(std.afo* p)
	{
		var last = (byte*)p + 4;
		if (*(int*)p != 0)
		{
			var num = (uint)((*(int*)((byte*)p + 8) - *(int*)p) / 3 * 3);
			var ptr = (void*)*(int*)p;
			if (num >= 4096u)
			{
				num += 35u;
				uint num2 = *(uint*)((byte*)ptr - 4);
				if ((nuint)((nint)ptr - (int)num2 - 4) <= (nuint)31u)
				{
					ptr = (void*)num2;
				}
				else
				{
					_invoke_watson(null, null, null, 0u, 0u);
				}
			}
			delete(ptr, num);
			*(int*)p = 0;
			*(int*)last = 0;
			*(int*)((byte*)p + 8) = 0;
		}
	}

	[global::System.Runtime.CompilerServices.SpecialName]
	internal static unsafe std.afp* dfh(std.afp* p, std.afp* A_0)
	{
		return p;
	}

	internal static unsafe printsdk.PrintSdkRgb** dfi(printsdk.PrintSdkRgb** _Arg)
	{
		return _Arg;
	}

	internal static unsafe printsdk.PrintSdkRgb* dfk(printsdk.PrintSdkRgb** _It)
	{
		return (printsdk.PrintSdkRgb*)*(int*)_It;
	}

	/// <summary>
	/// Copies _Object_count 3-byte elements with memmove and returns the address just past the last
	/// byte written.
	/// </summary>
	internal static unsafe printsdk.PrintSdkRgb* dfl(printsdk.PrintSdkRgb* _First, uint _Object_count, printsdk.PrintSdkRgb* _Dest)
	{
		var num = _Object_count * 3u;
		memmove(_Dest, _First, num);
		return (printsdk.PrintSdkRgb*)((byte*)_Dest + num);
	}

	internal static unsafe printsdk.PrintSdkRgb* dfm(printsdk.PrintSdkRgb* _First, uint _Count, printsdk.PrintSdkRgb* _Dest)
	{
		var num = _Count * 3u;
		memmove(_Dest, _First, num);
		return (printsdk.PrintSdkRgb*)((byte*)_Dest + num);
	}

	internal unsafe static void dfn(printsdk.PrintSdkRgb* _First, printsdk.PrintSdkRgb* _Last, std.afp* _Al)
	{
	}

	internal unsafe static printsdk.PrintSdkRgb* dfo(printsdk.PrintSdkRgb* _Arg)
	{
		return _Arg;
	}

	internal unsafe static std.afp* dfr(std.afp* _Arg)
	{
		return _Arg;
	}

	internal unsafe static printsdk.PrintSdkRgb** dfs(printsdk.PrintSdkRgb** _Arg)
	{
		return _Arg;
	}

	internal static unsafe printsdk.PrintSdkRgb* dfu(printsdk.PrintSdkRgb** _Val)
	{
		return (printsdk.PrintSdkRgb*)*(int*)_Val;
	}

	internal static unsafe std.afp* dfv(std.afq* p)
	{
		return (std.afp*)p;
	}

	internal static unsafe std.afp* etm(std.afq* p)
	{
		return (std.afp*)p;
	}

	internal static unsafe std.afs* dfw(std.afs* p)
	{
		*(int*)p = 0;
		*(int*)((byte*)p + 4) = 0;
		*(int*)((byte*)p + 8) = 0;
		return p;
	}

	internal unsafe static void dfx(std.aft* p)
	{
		if (*(int*)p != 0)
		{
			dfg((std.afo*)*(int*)p);
		}
	}

	/// <summary>
	/// Rejects capacities above 1431655765 (1431655765 * 3 = 4294967295) via dgq, then lets dgs
	/// allocate. dgs overwrites all three pointers without freeing, so p must hold no buffer.
	/// </summary>
	internal unsafe static void dfy(std.afo* p, uint _Newcapacity)
	{
		if (_Newcapacity > 1431655765u)
		{
			dgq();
		}
		dgs(p, _Newcapacity);
	}

	/// <summary>
	/// Chooses the new capacity: one and a half times the current capacity, or _Newsize if that is
	/// larger, capped at 1431655765. Example: capacity 10 and request 12 give 15, and a request of
	/// 20 gives 20. The old buffer is freed without copying, because dey rewrites every element
	/// afterwards.
	/// </summary>
	internal unsafe static void dfz(std.afo* p, uint _Newsize)
	{
		var last = (byte*)p + 4;
		if (_Newsize > 1431655765u)
		{
			dgq();
		}
		var num = (uint)((*(int*)((byte*)p + 8) - *(int*)p) / 3);
		uint n;
		if (num > 1431655765u - (num >> 1))
		{
			n = 1431655765u;
		}
		else
		{
			var num2 = (num >> 1) + num;
			uint num3 = ((num2 >= _Newsize) ? num2 : _Newsize);
			n = num3;
		}
		if (*(int*)p != 0)
		{
			var num4 = (uint)((*(int*)((byte*)p + 8) - *(int*)p) / 3 * 3);
			var ptr = (void*)*(int*)p;
			if (num4 >= 4096u)
			{
				num4 += 35u;
				uint num5 = *(uint*)((byte*)ptr - 4);
				if ((nuint)((nint)ptr - (int)num5 - 4) <= (nuint)31u)
				{
					ptr = (void*)num5;
				}
				else
				{
					_invoke_watson(null, null, null, 0u, 0u);
				}
			}
			delete(ptr, num4);
			*(int*)p = 0;
			*(int*)last = 0;
			*(int*)((byte*)p + 8) = 0;
		}
		dgs(p, n);
	}

	/// <summary>
	/// Frees _Count 3-byte elements; 1366 elements (4098 bytes) already use the stored-address
	/// path.
	/// </summary>
	internal static unsafe void dga(std.afp* p, printsdk.PrintSdkRgb* _Ptr, uint _Count)
	{
		var num = _Count * 3u;
		void* ptr = _Ptr;
		if (num >= 4096u)
		{
			num += 35u;
			uint num2 = *(uint*)((byte*)_Ptr - 4);
			if ((nuint)((nint)_Ptr - (int)num2 - 4) <= (nuint)31u)
			{
				ptr = (void*)num2;
			}
			else
			{
				_invoke_watson(null, null, null, 0u, 0u);
			}
		}
		delete(ptr, num);
	}

	internal static unsafe std.afp* dfh(std.afp* p)
	{
		return p;
	}

	internal static unsafe printsdk.PrintSdkRgb* dgb(printsdk.PrintSdkRgb* _Ptr)
	{
		return _Ptr;
	}

	internal static unsafe printsdk.PrintSdkRgb* dge(printsdk.PrintSdkRgb* _First, uint _Object_count, printsdk.PrintSdkRgb* _Dest)
	{
		var ptr = (sbyte*)_Dest;
		var num = _Object_count * 3u;
		memmove(ptr, _First, num);
		return (printsdk.PrintSdkRgb*)(ptr + num);
	}

	/// <summary>
	/// Allocates *_Count elements using the same limit and size tiers as dhg.
	/// </summary>
	internal static unsafe printsdk.PrintSdkRgb* dgg(std.afp* _Al, uint* _Count)
	{
		var num = *(uint*)_Count;
		if (num > 1431655765u)
		{
			bnb();
		}
		var num2 = num * 3u;
		void* ptr;
		if (num2 == 0u)
		{
			ptr = null;
		}
		else if (num2 >= 4096u)
		{
			ptr = bpq(num2);
		}
		else
		{
			ptr = @new(num2);
		}
		return (printsdk.PrintSdkRgb*)ptr;
	}

	internal static unsafe printsdk.PrintSdkRgb* dgj(printsdk.PrintSdkRgb** _It)
	{
		return (printsdk.PrintSdkRgb*)*(int*)_It;
	}

	/// <summary>
	/// Moves the first pointer up to the current position at offset 4 and returns that position.
	/// </summary>
	internal static unsafe printsdk.PrintSdkRgb* dgl(std.afu* p)
	{
		*(int*)p = *(int*)((byte*)p + 4);
		return (printsdk.PrintSdkRgb*)*(int*)((byte*)p + 4);
	}

	internal unsafe static void dgm(std.afu* p)
	{
	}

	/// <summary>
	/// Starts the construction tracker: both positions begin at _Dest, and the allocator is kept at
	/// offset 8.
	/// </summary>
	internal static unsafe std.afu* dgn(std.afu* p, printsdk.PrintSdkRgb* _Dest, std.afp* _Al_)
	{
		*(int*)p = (int)_Dest;
		*(int*)((byte*)p + 4) = (int)_Dest;
		*(int*)((byte*)p + 8) = (int)_Al_;
		return p;
	}

	/// <summary>
	/// Reallocation guard cleanup: if a new buffer pointer is still held at offset 4, it frees that
	/// buffer, sized from the element count at offset 8.
	/// </summary>
	internal static unsafe void dgo(std.afo._Reallocation_guard2* p)
	{
		if (*(int*)((byte*)p + 4) != 0)
		{
			var num = (uint)(*(int*)((byte*)p + 8) * 3);
			var ptr = (void*)*(int*)((byte*)p + 4);
			if (num >= 4096u)
			{
				num += 35u;
				uint num2 = *(uint*)((byte*)ptr - 4);
				if ((nuint)((nint)ptr - (int)num2 - 4) <= (nuint)31u)
				{
					ptr = (void*)num2;
				}
				else
				{
					_invoke_watson(null, null, null, 0u, 0u);
				}
			}
			delete(ptr, num);
		}
	}

	internal unsafe static void dgp(std.afo* p, printsdk.PrintSdkRgb* A_0, printsdk.PrintSdkRgb* A_1)
	{
	}

	/// <summary>
	/// Adopts a buffer that has already been filled. The old storage is freed first, then first,
	/// last and end are set from _Newvec using 3-byte steps.
	/// </summary>
	internal static unsafe void dgr(std.afo* p, printsdk.PrintSdkRgb* _Newvec, uint _Newsize, uint _Newcapacity)
	{
		var last = (byte*)p + 4;
		var end = (byte*)p + 8;
		if (*(int*)p != 0)
		{
			var num2 = (uint)((*(int*)((byte*)p + 8) - *(int*)p) / 3 * 3);
			var ptr = (void*)*(int*)p;
			if (num2 >= 4096u)
			{
				num2 += 35u;
				uint num3 = *(uint*)((byte*)ptr - 4);
				if ((nuint)((nint)ptr - (int)num3 - 4) <= (nuint)31u)
				{
					ptr = (void*)num3;
				}
				else
				{
					_invoke_watson(null, null, null, 0u, 0u);
				}
			}
			delete(ptr, num2);
		}
		*(int*)p = (int)_Newvec;
		*(int*)last = (int)((int)_Newsize * 3 + (nint)_Newvec);
		*(int*)end = (int)((int)_Newcapacity * 3 + (nint)_Newvec);
	}

	/// <summary>
	/// Allocates storage for _Newcapacity elements and leaves the vector empty (first == last). A
	/// zero capacity stores null in all three pointers.
	/// </summary>
	internal static unsafe void dgs(std.afo* p, uint _Newcapacity)
	{
		var last = (byte*)p + 4;
		var end = (byte*)p + 8;
		if (_Newcapacity > 1431655765u)
		{
			bnb();
		}
		var num2 = _Newcapacity * 3u;
		void* ptr;
		if (num2 == 0u)
		{
			ptr = null;
		}
		else if (num2 >= 4096u)
		{
			ptr = bpq(num2);
		}
		else
		{
			ptr = @new(num2);
		}
		*(int*)p = (int)ptr;
		*(int*)last = (int)ptr;
		*(int*)end = (int)((int)_Newcapacity * 3 + (nint)ptr);
	}

	/// <summary>
	/// Same growth formula as dfz, but it returns the capacity without reallocating.
	/// </summary>
	internal unsafe static uint dgt(std.afo* p, uint _Newsize)
	{
		var num = (uint)((*(int*)((byte*)p + 8) - *(int*)p) / 3);
		if (num > 1431655765u - (num >> 1))
		{
			return 1431655765u;
		}
		var num2 = (num >> 1) + num;
		uint num3 = ((num2 >= _Newsize) ? num2 : _Newsize);
		return num3;
	}

	internal unsafe static uint dgu(std.afo* p)
	{
		return 1431655765u;
	}

	internal static unsafe printsdk.PrintSdkRgb* dgw(printsdk.PrintSdkRgb* _Arg)
	{
		return _Arg;
	}

	internal unsafe static void dgy(printsdk.PrintSdkRgb** _Val, int* _Off)
	{
	}

	/// <summary>
	/// Copies raw bytes; _Object_count is not used, because _Byte_count already gives the length.
	/// </summary>
	internal static unsafe printsdk.PrintSdkRgb* dgz(sbyte* _First_ch, printsdk.PrintSdkRgb* _Dest, uint _Byte_count, uint _Object_count)
	{
		memmove(_Dest, _First_ch, _Byte_count);
		return (printsdk.PrintSdkRgb*)((byte*)_Dest + _Byte_count);
	}

	internal unsafe static printsdk.PrintSdkRgb* dha(printsdk.PrintSdkRgb* _Val)
	{
		return _Val;
	}

	internal unsafe static printsdk.PrintSdkRgb* dhb(printsdk.PrintSdkRgb* _Arg)
	{
		return _Arg;
	}

	internal unsafe static uint dhe(std.afp* A_0)
	{
		return 1431655765u;
	}

	internal unsafe static uint dhf(std.afo* p)
	{
		return (uint)((*(int*)((byte*)p + 8) - *(int*)p) / 3);
	}

	/// <summary>
	/// Allocates _Count 3-byte elements with the overflow check and size tiers that dgs uses.
	/// </summary>
	internal unsafe static printsdk.PrintSdkRgb* dhg(std.afp* p, uint _Count)
	{
		if (_Count > 1431655765u)
		{
			bnb();
		}
		var num = _Count * 3u;
		void* ptr;
		if (num == 0u)
		{
			ptr = null;
		}
		else if (num >= 4096u)
		{
			ptr = bpq(num);
		}
		else
		{
			ptr = @new(num);
		}
		return (printsdk.PrintSdkRgb*)ptr;
	}

	internal unsafe static printsdk.PrintSdkRgb* dhi(printsdk.PrintSdkRgb* _Arg)
	{
		return _Arg;
	}

	internal static uint dhk(uint _Count)
	{
		if (_Count > 1431655765u)
		{
			bnb();
		}
		return _Count * 3u;
	}

	internal static unsafe void* @new(uint __unnamed000, void* _Where, ck.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	internal static unsafe liblbx.FileUtil* dhl(liblbx.FileUtil* p, liblbx.FileUtil* A_0)
	{
		return p;
	}

	internal static unsafe liblbx.FileUtil* etn(liblbx.FileUtil* p, liblbx.FileUtil* A_0)
	{
		return p;
	}

	[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool dhq(std.agj* p, std.agj* _Right)
	{
		return !(*(int*)p == *(int*)_Right);
	}

	/// <summary>
	/// Advances the iterator by one 252-byte paper-info element.
	/// </summary>
	internal static unsafe std.agj* dhr(std.agj* p)
	{
		*(int*)p += 252;
		return p;
	}

	internal static unsafe lbxcore._PtPaperInfo* dhs(std.agj* p)
	{
		return (lbxcore._PtPaperInfo*)*(int*)p;
	}

	[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool dht(std.mq* p, std.mq* _Right)
	{
		return !(*(int*)p == *(int*)_Right);
	}

	internal static unsafe std.fv* dhu(std.mq* p)
	{
		return (std.fv*)*(int*)p;
	}

	/// <summary>
	/// Returns the address of byte _Pos in a byte vector, with no bounds check.
	/// </summary>
	internal static unsafe byte* dhv(std.agi* p, uint _Pos)
	{
		return (byte*)(*(int*)p + (int)_Pos);
	}

	/// <summary>
	/// Byte count is last minus first.
	/// </summary>
	internal static unsafe uint dhw(std.agi* p)
	{
		return (uint)(*(int*)((byte*)p + 4) - *(int*)p);
	}

	internal static unsafe byte* dhx(std.agi* p)
	{
		return (byte*)*(int*)p;
	}

	internal static unsafe void dhz(std.agi* p)
	{
		djb(p);
	}

	/// <summary>
	/// Zeroes first, last and end, giving an empty vector that owns no buffer.
	/// </summary>
	internal static unsafe std.agi* dia(std.agi* p)
	{
		*(int*)p = 0;
		*(int*)((byte*)p + 4) = 0;
		*(int*)((byte*)p + 8) = 0;
		return p;
	}

	/// <summary>
	/// A range is empty when its begin and end pointers are equal.
	/// </summary>
	[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool dib(std.lu* p)
	{
		return *(int*)p == *(int*)((byte*)p + 4);
	}

	/// <summary>
	/// Returns an iterator at the end position (offset 4); bwx returns one at the start (offset 0).
	/// </summary>
	internal static unsafe std.mq* dic(std.lu* p, std.mq* r)
	{
		*(int*)r = *(int*)((byte*)p + 4);
		return r;
	}

	internal static unsafe std.mq* bwx(std.lu* p, std.mq* r)
	{
		*(int*)r = *(int*)p;
		return r;
	}

	internal static unsafe void erw(std.lu* p, std.fv* _Val)
	{
		dis(p, _Val);
	}

	/// <summary>
	/// End iterator from offset 4, matching dic's layout; die gives the begin iterator.
	/// </summary>
	internal static unsafe std.agl* did(std.agk* p, std.agl* r)
	{
		*(int*)r = *(int*)((byte*)p + 4);
		return r;
	}

	internal static unsafe std.agl* die(std.agk* p, std.agl* r)
	{
		*(int*)r = *(int*)p;
		return r;
	}

	internal unsafe static void dif(std.agk* p)
	{
		djc(p);
	}
}
