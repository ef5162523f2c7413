/*
 * Provides low-level helpers that work on raw memory laid out as 32-bit words: growable buffers
 * held as three words (first, last, end), 24-byte records that store chars inline or through a
 * pointer, and a few plain structs. Allocation helpers pick a block size in bytes and take one
 * path for zero, one below 4096 and one at 4096 or more. The release helpers use the same
 * threshold: large blocks are freed from an address read just before the buffer. Copy-assign
 * helpers check for self-assignment first and then either reuse the existing capacity or
 * reallocate. Many members simply return or reinterpret their argument.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using printsdk;

internal partial class Module1{internal static unsafe std.om* buy(std.ol* p){return(std.om*)p;}

internal static unsafe std.om* ern(std.ol* p){return(std.om*)p;}

/// <summary>
/// Frees the buffer of a three-word record (first at +0, last at +4, end at +8) and then zeroes all
/// three words, so a second call does nothing. The byte size is end minus first, rounded down to a
/// multiple of 4. For 4096 bytes or more, 35 is added and the block start is read from the word
/// just before first; that start must lie within 31 bytes below it or _invoke_watson is called.
/// Example: first 0x1000, end 0x1010 frees 16 bytes directly.
/// </summary>
internal static unsafe void buz(std.ol* p){void* r;uint s,t;int** x=(int**)((nint)p+4);if(*(int*)p!=0){s=(uint)(*(int*)((nint)p+8)-*(int*)p>>2<<2);r=(void*)*(int*)p;if(s>=4096u){s=s+35u;t=(uint)(*(int*)((nint)r-4));if(!((nuint)((nint)r-(int)t-4)>31u)){r=(void*)t;}else{_invoke_watson((char*)null,(char*)null,(char*)null,0u,0u);}}delete(r,s);*(int*)p=0;*(int*)x=0;*(int*)((nint)p+8)=0;}}

[SpecialName]
internal static unsafe std.om* bva(std.om* p,std.om* A_0){return p;}

internal static unsafe std.om* bvb(std.om* _Arg){return _Arg;}

internal static unsafe int** bvc(int** _Arg){return _Arg;}

internal static unsafe int** bvd(int** _Arg){return _Arg;}

internal static unsafe int* bvf(int** _It){return(int*)*(int*)_It;}

internal static unsafe int* bvg(int** _Val){return(int*)(*_Val);}

internal static unsafe void bvh(int* _First,int* _Last,std.om* _Al){}

internal static unsafe std.om* bvi(std.oo* p){return(std.om*)p;}

internal static unsafe std.om* ero(std.oo* p){return(std.om*)p;}

/// <summary>
/// Stores the three given pointers as 32-bit words at offsets 0, 4 and 8, in the first, last, end
/// order that the other helpers read.
/// </summary>
internal static unsafe std.oq* bvj(std.oq* p,int* _First,int* _Last,int* _End){*(int*)p=(int)_First;*(int*)((nint)p+4)=(int)_Last;*(int*)((nint)p+8)=(int)_End;return p;}

internal static unsafe std.oq* bvj(std.oq* p){*(int*)p=0;*(int*)((nint)p+4)=0;*(int*)((nint)p+8)=0;return p;}

/// <summary>
/// Frees only when the held word is non-zero; that word itself is treated as the address of the
/// three-word record handed to buz.
/// </summary>
internal static unsafe void bvk(std.os* p){if(*(int*)p!=0){buz((std.ol*)*(int*)p);}}

/// <summary>
/// 1073741823 is the largest count whose byte size (count times 4) fits in 32 bits, so bvu runs
/// before any larger request reaches bvv.
/// </summary>
internal static unsafe void bvl(std.ol* p,uint _Newcapacity){if(_Newcapacity>1073741823u){bvu();}bvv(p,_Newcapacity);}

/// <summary>
/// Releases _Count four-byte elements using the same size rule as buz. Example: _Count 1024 gives
/// 4096 bytes, so the large path frees 4131 bytes from the address stored before _Ptr.
/// </summary>
internal static unsafe void bvm(std.om* p,int* _Ptr,uint _Count){uint r=_Count<<2;uint s;void* t=_Ptr;if(r>=4096u){r=r+35u;s=(uint)(*(int*)((nint)_Ptr-4));if(!((nuint)((nint)_Ptr-(int)s-4)>31u)){t=(void*)s;}else{_invoke_watson((char*)null,(char*)null,(char*)null,0u,0u);}}delete(t,r);}

internal static unsafe std.om* bva(std.om* p){return p;}

internal static unsafe int** bvn(int** _Arg){return _Arg;}

internal static unsafe int* bvo(int* _Ptr){return _Ptr;}

/// <summary>
/// Copies the word at +4 into +0, so both now hold the same position, and returns that position.
/// </summary>
internal static unsafe int* bvr(std.ot* p){*(int*)p=*(int*)((nint)p+4);return(int*)*(int*)((nint)p+4);}

internal static unsafe void bvs(std.ot* p){}

/// <summary>
/// Sets both of the first two words to _Dest and keeps the allocator pointer at +8.
/// </summary>
internal static unsafe std.ot* bvt(std.ot* p,int* _Dest,std.om* _Al_){*(int*)p=(int)_Dest;*(int*)((nint)p+4)=(int)_Dest;*(int*)((nint)p+8)=(int)_Al_;return p;}

internal static unsafe void bvv(std.ol* p,uint _Newcapacity){void* r;uint s;int** t=(int**)((nint)p+4);nint x=(nint)p+8;if(_Newcapacity>1073741823u){bnb();}s=_Newcapacity<<2;if(s==0u){r=(void*)null;}else if(s>=4096u){r=bpq(s);}else{r=@new(s);}*(int*)p=(int)r;*(int*)t=(int)r;*(int*)x=(int)((int)_Newcapacity*4+(nint)r);}

internal static unsafe uint bvw(std.ol* p){return 1073741823u;}

internal static unsafe int* bvy(int* _Arg){return _Arg;}

internal static unsafe void bvz(std.om* _unnamed_000,int* _Ptr,int* p){*_Ptr=*(int*)p;}

/// <summary>
/// Same three allocation tiers as bvv, but the count is read through a pointer and only the new
/// block is returned.
/// </summary>
internal static unsafe int* bwa(std.om* _Al,uint* _Count){uint p;void* r;uint s=(uint)(*(int*)_Count);if(s>1073741823u){bnb();}p=s<<2;if(p==0u){r=(void*)null;}else if(p>=4096u){r=bpq(p);}else{r=@new(p);}return(int*)r;}

internal static unsafe uint bwb(std.om* A_0){return 1073741823u;}

internal static unsafe void bwc(int** _Val,int* _Off){}

/// <summary>
/// Converts an element count to bytes after the size check. Example: 5 gives 20.
/// </summary>
internal static uint bwe(uint _Count){if(_Count>1073741823u){bnb();}return _Count<<2;}

internal static unsafe int* bwf(std.om* p,uint _Count){if(_Count>1073741823u){bnb();}uint r=_Count<<2;void* s;if(r==0u){s=(void*)null;}else if(r>=4096u){s=bpq(r);}else{s=@new(r);}return(int*)s;}

/// <summary>
/// Placement form: returns _Where unchanged and allocates nothing; the overloads that follow behave
/// the same and differ only in the tag type.
/// </summary>
internal static unsafe void* @new(uint _unnamed_000,void* _Where,o.__clr_placement_new_t _unnamed_002){return _Where;}

internal static unsafe void* @new(uint _unnamed_000,void* _Where,z.__clr_placement_new_t _unnamed_002){return _Where;}

internal static unsafe lbxcore.ICalendarObj* bwi(lbxcore.ICalendarObj* p,lbxcore.ICalendarObj* A_0){return p;}

internal static unsafe void* @new(uint _unnamed_000,void* _Where,cl.__clr_placement_new_t _unnamed_002){return _Where;}

internal static unsafe void bwl(std._Iterator_base0* p,void* A_0){}

internal static unsafe lbxcore.IClipartObj* bwo(lbxcore.IClipartObj* p,lbxcore.IClipartObj* A_0){return p;}

internal static unsafe std.fv* bwv(std.lq* p){return(std.fv*)*(int*)p;}

/// <summary>
/// Element count of a buffer of 24-byte records. Example: last minus first of 72 bytes gives 3.
/// </summary>
internal static unsafe uint bww(std.lu* p){return(uint)((*(int*)((nint)p+4)-*(int*)p)/24);}

/// <summary>
/// Writes the first pointer of p into r and returns r, so r acts as an iterator to the start.
/// </summary>
internal static unsafe std.lq* bwx(std.lu* p,std.lq* r){*(int*)r=*(int*)p;return r;}

internal static unsafe void bwy(std.lu* p){bxh(p);}

/// <summary>
/// Zeroing all three words gives the empty state, which the release helpers skip.
/// </summary>
internal static unsafe std.lu* bwz(std.lu* p){*(int*)p=0;*(int*)((nint)p+4)=0;*(int*)((nint)p+8)=0;return p;}

internal static unsafe std.lq* bxa(std.lq* p,std.fv* A_0,std._Container_base0* A_1){*(int*)p=(int)A_0;return p;}

internal static unsafe std.ml* bxb(std.ml* _Val){return _Val;}

internal static unsafe std.py* bxc(std.py* p,std._Zero_then_variadic_args_t A_0){*(int*)p=0;*(int*)((nint)p+4)=0;*(int*)((nint)p+8)=0;return p;}

/// <summary>
/// Moves the iterator forward by one 24-byte element.
/// </summary>
internal static unsafe std.mq* bxe(std.mq* p){*(int*)p=*(int*)p+24;return p;}

internal static unsafe std.mq* bxf(std.mq* p,std.fv* _Parg,std._Container_base0* _Pvector){*(int*)p=(int)_Parg;return p;}

internal static unsafe std.pz* bxg(std.lu* p){return(std.pz*)p;}

internal static unsafe std.pz* bxj(std.py* p){return(std.pz*)p;}

internal static unsafe std.ml* bxk(std.ml* p){*(int*)p=0;*(int*)((nint)p+4)=0;*(int*)((nint)p+8)=0;return p;}

/// <summary>
/// Releases _Count 24-byte records using the same large-block rule as buz. Example: _Count 200
/// gives 4800 bytes, which takes the large path.
/// </summary>
internal static unsafe void bxl(std.pz* p,std.fv* _Ptr,uint _Count){uint r=_Count*24u;uint s;void* t=_Ptr;if(r>=4096u){r=r+35u;s=(uint)(*(int*)((nint)_Ptr-4));if(!((nuint)((nint)_Ptr-(int)s-4)>31u)){t=(void*)s;}else{_invoke_watson((char*)null,(char*)null,(char*)null,0u,0u);}}delete(t,r);}

internal static unsafe std.pz* bxm(std.pz* p){return p;}

internal static unsafe std.fv* bxn(std.fv* _Ptr){return _Ptr;}

internal static unsafe void* @new(uint _unnamed_000,void* _Where,q.__clr_placement_new_t _unnamed_002){return _Where;}

internal static unsafe void* @new(uint _unnamed_000,void* _Where,aw.__clr_placement_new_t _unnamed_002){return _Where;}

internal static unsafe void* @new(uint _unnamed_000,void* _Where,cu.__clr_placement_new_t _unnamed_002){return _Where;}

internal static unsafe void* @new(uint _unnamed_000,void* _Where,bl.__clr_placement_new_t _unnamed_002){return _Where;}

internal static unsafe void* @new(uint _unnamed_000,void* _Where,dq.__clr_placement_new_t _unnamed_002){return _Where;}

/// <summary>
/// Clears eight one-byte fields and sets the int at +8 to 1.
/// </summary>
internal static unsafe CutOption* bxq(CutOption* p){*(sbyte*)p=0;*(sbyte*)((nint)p+1)=0;*(sbyte*)((nint)p+2)=0;*(sbyte*)((nint)p+3)=0;*(sbyte*)((nint)p+4)=0;*(sbyte*)((nint)p+5)=0;*(sbyte*)((nint)p+6)=0;*(sbyte*)((nint)p+7)=0;*(int*)((nint)p+8)=1;return p;}

/// <summary>
/// Copies the eight single bytes and then the int at +8 field by field; the source is left
/// unchanged.
/// </summary>
internal static unsafe CutOption* ers(CutOption* p,CutOption* A_0){*(byte*)p=*(byte*)A_0;*(byte*)((nint)p+1)=*(byte*)((nint)A_0+1);*(byte*)((nint)p+2)=*(byte*)((nint)A_0+2);*(byte*)((nint)p+3)=*(byte*)((nint)A_0+3);*(byte*)((nint)p+4)=*(byte*)((nint)A_0+4);*(byte*)((nint)p+5)=*(byte*)((nint)A_0+5);*(byte*)((nint)p+6)=*(byte*)((nint)A_0+6);*(byte*)((nint)p+7)=*(byte*)((nint)A_0+7);*(int*)((nint)p+8)=*(int*)((nint)A_0+8);return p;}

internal static unsafe void* @new(uint _unnamed_000,void* _Where,ai.__clr_placement_new_t _unnamed_002){return _Where;}

internal static unsafe void* @new(uint _unnamed_000,void* _Where,ce.__clr_placement_new_t _unnamed_002){return _Where;}

/// <summary>
/// Maps display characters to control codes. Chars 9216 to 9247 give 0 to 31, char 9249 gives 32,
/// and chars 9312 to 9315 give 33 to 36. Any other char returns false and leaves *control_code
/// unwritten. Example: char 9218 gives 2.
/// </summary>
[return:MarshalAs(UnmanagedType.U1)]
internal static unsafe bool bxt(char ch,int* control_code){if((uint)(ch-9216)<=31u){*control_code=ch-9216;return true;}else if(ch==9249){*control_code=32;return true;}else if((uint)(ch-9312)<=3u){*control_code=ch-9312+33;return true;}return false;}

/// <summary>
/// Reverses bxt: codes 0 to 31 give 9216 plus the code, 32 gives '␡', and 33 to 36 give 9312 to
/// 9315. Any other code, including a negative one, returns char 0. Example: 34 gives char 9313.
/// </summary>
internal static char bxv(int control_code){if((uint)control_code<=31u){return(char)(control_code+9216);}else if(control_code==32){return'␡';}else if((uint)(control_code-33)<=3u){return(char)(control_code+9312-33);}return(char)0;}

/// <summary>
/// Accepts raw control characters: 0 to 31 map to themselves and 127 maps to 32, which matches the
/// code bxt gives for '␡'. Printable chars return false. Example: '\t' gives 9.
/// </summary>
[return:MarshalAs(UnmanagedType.U1)]
internal static unsafe bool bxw(char ch,int* control_code){if(ch<=31){*control_code=ch;return true;}else if(ch==127){*control_code=32;return true;}return false;}

/// <summary>
/// Returns p untouched when both arguments are the same object; otherwise calls bof on p and then
/// bog with _Right, in that order.
/// </summary>
internal static unsafe std.fv* byb(std.fv* p,std.fv* _Right){if((nint)p==(nint)_Right){return p;}bof(p);bog(p,_Right);return p;}

internal static unsafe std.fv* byc(std.fv* _Val){return _Val;}

internal static unsafe void byd(std.gi* _Left,std.gi* _Right){}

internal static unsafe void* @new(uint _unnamed_000,void* _Where,al.__clr_placement_new_t _unnamed_002){return _Where;}

internal static unsafe void* @new(uint _unnamed_000,void* _Where,bm.__clr_placement_new_t _unnamed_002){return _Where;}

/// <summary>
/// Copies only the pointer vector at +4 (skipped when it is the same vector), the byte at +16 and
/// the int at +20; the word at +0 is not copied.
/// </summary>
internal static unsafe liblbx.DatabaseRecord* byj(liblbx.DatabaseRecord* p,liblbx.DatabaseRecord* A_0){std.sv* r=(std.sv*)((nint)A_0+4);std.sv* s=(std.sv*)((nint)p+4);if((nint)s!=(nint)r){cap(s,(liblbx.BaseDatabaseValue**)*(int*)r,(uint)((*(int*)((nint)r+4)-*(int*)r)>>2));}*(sbyte*)((nint)p+16)=*(sbyte*)((nint)A_0+16);*(int*)((nint)p+20)=*(int*)((nint)A_0+20);return p;}

/// <summary>
/// Always runs dwg; the 24-byte block is deleted only when bit 0 of A_0 is set. p is returned in
/// both cases.
/// </summary>
internal static unsafe void* byk(liblbx.DatabaseRecord* p,uint A_0){dwg(p);if((A_0&1)!=0){delete((void*)p,24u);}return(void*)p;}

/// <summary>
/// Copies the int at +4, the vector of 24-byte records at +8 (through bzz), the record-pointer
/// vector at +20 (through cah) and the four ints from +32 to +44. Each vector copy is skipped when
/// source and target are the same.
/// </summary>
internal static unsafe liblbx.DatabasePrintSettings* byn(liblbx.DatabasePrintSettings* p,liblbx.DatabasePrintSettings* A_0){*(int*)((nint)p+4)=*(int*)((nint)A_0+4);std.su* r;std.lu* s=(std.lu*)((nint)A_0+8);std.su* t;std.lu* x=(std.lu*)((nint)p+8);if((nint)x!=(nint)s){bzz(x,(std.fv*)*(int*)s,(uint)((*(int*)((nint)s+4)-*(int*)s)/24));}r=(std.su*)((nint)A_0+20);t=(std.su*)((nint)p+20);if((nint)t!=(nint)r){cah(t,(liblbx.DatabaseRecord**)*(int*)r,(uint)(*(int*)((nint)r+4)-*(int*)r>>2));}*(int*)((nint)p+32)=*(int*)((nint)A_0+32);*(int*)((nint)p+36)=*(int*)((nint)A_0+36);*(int*)((nint)p+40)=*(int*)((nint)A_0+40);*(int*)((nint)p+44)=*(int*)((nint)A_0+44);return p;}

internal static unsafe void* byo(liblbx.DatabasePrintSettings* p,uint A_0){dwf(p);if((A_0&1)!=0){delete((void*)p,48u);}return(void*)p;}

internal static unsafe lbxcore.IDateTimeObj* bys(lbxcore.IDateTimeObj* p,lbxcore.IDateTimeObj* A_0){return p;}

internal static unsafe std.st* bzc(std.st* p){*(int*)p=0;return p;}

/// <summary>
/// Returns the pointer to the smaller value; on a tie _Left is returned. Example: 3 and 3 gives
/// _Left.
/// </summary>
internal static unsafe int* bze(int* _Left,int* _Right){int* p;if(*_Right>=*_Left){p=_Left;}else{p=_Right;}return p;}

/// <summary>
/// Returns the pointer to the larger value; on a tie _Left is returned as well.
/// </summary>
internal static unsafe int* bzf(int* _Left,int* _Right){int* p;if(*_Left>=*_Right){p=_Left;}else{p=_Right;}return p;}

[return:MarshalAs(UnmanagedType.U1)]
internal static unsafe bool bzg(std.fv* _Left,std.fv* _Right){return cbh(_Left,_Right);}

/// <summary>
/// Reads the held pointer but keeps ownership in p, unlike cay.
/// </summary>
internal static unsafe lbxcore.ILbx* bzh(std.st* p){return(lbxcore.ILbx*)*(int*)p;}

/// <summary>
/// The count passed to bzz is the number of 24-byte records in _Right.
/// </summary>
internal static unsafe std.lu* bzk(std.lu* p,std.lu* _Right){if((nint)p==(nint)_Right){return p;}bzz(p,(std.fv*)*(int*)_Right,(uint)((*(int*)((nint)_Right+4)-*(int*)_Right)/24));return p;}

internal static unsafe void bzl(std.lu* p,std.fv* _Val){cab(p,_Val);}

/// <summary>
/// Starts p empty and then has cad fill it from the first and last words of _Right, sized to
/// _Right's record count.
/// </summary>
[SpecialName]
internal static unsafe std.lu* bwz(std.lu* p,std.lu* _Right){*(int*)p=0;*(int*)((nint)p+4)=0;*(int*)((nint)p+8)=0;cad(p,(uint)((*(int*)((nint)_Right+4)-*(int*)_Right)/24),(std.fv**)_Right,(std.fv**)((nint)_Right+4));return p;}

/// <summary>
/// Empties the vector by setting last to first; the buffer and its capacity are kept.
/// </summary>
internal static unsafe void bzm(std.su* p){if(*(int*)p!=*(int*)((nint)p+4)){*(int*)((nint)p+4)=*(int*)p;}}

/// <summary>
/// Count is (last minus first) divided by 4, the number of record pointers, which cah then assigns.
/// </summary>
internal static unsafe std.su* bzn(std.su* p,std.su* _Right){if((nint)p==(nint)_Right){return p;}cah(p,(liblbx.DatabaseRecord**)*(int*)_Right,(uint)(*(int*)((nint)_Right+4)-*(int*)_Right>>2));return p;}

internal static unsafe void bzo(std.su* p,liblbx.DatabaseRecord** _Val){cai(p,_Val);}

internal static unsafe void bzp(std.su* p){cbd(p);}

/// <summary>
/// Copy constructor form: zeroes p and then has cak copy the pointers between _Right's first and
/// last.
/// </summary>
[SpecialName]
internal static unsafe std.su* bzq(std.su* p,std.su* _Right){*(int*)p=0;*(int*)((nint)p+4)=0;*(int*)((nint)p+8)=0;cak(p,(uint)(*(int*)((nint)_Right+4)-*(int*)_Right>>2),(liblbx.DatabaseRecord***)_Right,(liblbx.DatabaseRecord***)((nint)_Right+4));return p;}

internal static unsafe std.su* bzq(std.su* p){*(int*)p=0;*(int*)((nint)p+4)=0;*(int*)((nint)p+8)=0;return p;}

internal static unsafe std.sv* bzr(std.sv* p,std.sv* _Right){if((nint)p==(nint)_Right){return p;}cap(p,(liblbx.BaseDatabaseValue**)*(int*)_Right,(uint)(*(int*)((nint)_Right+4)-*(int*)_Right>>2));return p;}

internal static unsafe void bzs(std.sv* p,liblbx.BaseDatabaseValue** _Val){car(p,_Val);}

internal static unsafe void bzt(std.sv* p){cbg(p);}

/// <summary>
/// Same copy pattern as bzq, for the value-pointer vector, through cat.
/// </summary>
[SpecialName]
internal static unsafe std.sv* bzu(std.sv* p,std.sv* _Right){*(int*)p=0;*(int*)((nint)p+4)=0;*(int*)((nint)p+8)=0;cat(p,(uint)(*(int*)((nint)_Right+4)-*(int*)_Right>>2),(liblbx.BaseDatabaseValue***)_Right,(liblbx.BaseDatabaseValue***)((nint)_Right+4));return p;}

/// <summary>
/// Scans two-byte units to the terminating zero, and the length is the byte distance shifted right
/// by 1. Example: "ab" gives 2. An empty string gives 0.
/// </summary>
internal static unsafe std.fv* byb(std.fv* p,char* _Ptr){char* r=_Ptr;if(*(short*)_Ptr!=0){do r=(char*)((nint)r+2);while(*(short*)r!=0);}return ccy(p,_Ptr,(uint)(int)((long)((nint)r-(nint)_Ptr)>>1));}

/// <summary>
/// When the capacity word at +20 is above 7 the chars live at the pointer stored at +0; otherwise
/// they lie inline at the record itself. The length is read from +16.
/// </summary>
internal static unsafe std.fv* eru(std.fv* p,std.fv* _Right){if((nint)p==(nint)_Right){return p;}char* r=(char*)_Right;if((byte)((uint)(*(int*)((nint)_Right+20))>7?1:0)!=0){r=(char*)*(int*)_Right;}ccy(p,r,(uint)(*(int*)((nint)_Right+16)));return p;}

internal static unsafe std.sw* bzv(std.sw* p,std._Zero_then_variadic_args_t A_0){*(int*)p=0;return p;}

internal static unsafe std.sx* bzw(std.sx* _Arg){return _Arg;}

internal static unsafe std.lu* bzx(std.lu* _Val){return _Val;}

internal static unsafe void bzy(std.pz* _Left,std.pz* _Right){}

internal static unsafe std.fv* caa(std.fv* _Arg){return _Arg;}

/// <summary>
/// Appends one record: when last has not reached end, it is built in place with cdq, last moves on
/// by 24 and the old last is returned. A full buffer goes to cbr instead.
/// </summary>
internal static unsafe std.fv* cab(std.lu* _this,std.fv* _Val){if(*(int*)((nint)_this+4)!=*(int*)((nint)_this+8)){cdq((std.fv*)*(int*)((nint)_this+4),_Val);std.fv*old_last=(std.fv*)*(int*)((nint)_this+4);*(int*)((nint)_this+4)=*(int*)((nint)_this+4)+24;return old_last;}return cbr(_this,(std.fv*)*(int*)((nint)_this+4),_Val);}

internal static unsafe std.py* cac(std.py* p,std._One_then_variadic_args_t _unnamed_000,std.pz* _Val1){*(int*)p=0;*(int*)((nint)p+4)=0;*(int*)((nint)p+8)=0;return p;}

internal static unsafe void cae(liblbx.DatabaseRecord** _First,liblbx.DatabaseRecord** _Last,std.sy* _Al){}

internal static unsafe std.su* caf(std.su* _Val){return _Val;}

internal static unsafe void cag(std.sy* _Left,std.sy* _Right){}

/// <summary>
/// Assigns _Newsize record pointers from _First in one of three ways. If they exceed capacity, cdh
/// reallocates and cbw copies them all. If they exceed the current size, the existing slots are
/// overwritten with memmove and the rest are appended with cbw. Otherwise cbz overwrites the front
/// and last is cut back. Example: capacity 4, size 2, _Newsize 3 moves 2 pointers and appends 1.
/// </summary>
internal static unsafe void cah(std.su* p,liblbx.DatabaseRecord** _First,uint _Newsize){if(_Newsize>(uint)(*(int*)((nint)p+8)-*(int*)p>>2)){cdh(p,_Newsize);*(int*)((nint)p+4)=(int)cbw(_First,_Newsize,(liblbx.DatabaseRecord**)*(int*)p,(std.sy*)p);}else{uint r=(uint)(*(int*)((nint)p+4)-*(int*)p>>2);if(_Newsize>r){memmove((void*)(*(int*)p),(void*)_First,r<<2);_First=(liblbx.DatabaseRecord**)((int)(r*4u)+(nint)_First);*(int*)((nint)p+4)=(int)cbw(_First,_Newsize-r,(liblbx.DatabaseRecord**)*(int*)((nint)p+4),(std.sy*)p);}else{liblbx.DatabaseRecord**old_last=(liblbx.DatabaseRecord**)((int)(_Newsize*4u)+*(int*)p);cbz(_First,_Newsize,(liblbx.DatabaseRecord**)*(int*)p);*(int*)((nint)p+4)=(int)old_last;}}}

internal static unsafe std.sz* caj(std.sz* p,std._One_then_variadic_args_t _unnamed_000,std.sy* _Val1){*(int*)p=0;*(int*)((nint)p+4)=0;*(int*)((nint)p+8)=0;return p;}

internal static unsafe std.sz* cal(std.sz* p,std._Zero_then_variadic_args_t A_0){*(int*)p=0;*(int*)((nint)p+4)=0;*(int*)((nint)p+8)=0;return p;}

internal static unsafe std.sv* can(std.sv* _Val){return _Val;}

internal static unsafe void cao(std.ta* _Left,std.ta* _Right){}

/// <summary>
/// Same three-way assignment as cah, for the value-pointer vector, using cdn, cci and ccl.
/// </summary>
internal static unsafe void cap(std.sv* p,liblbx.BaseDatabaseValue** _First,uint _Newsize){if(_Newsize>(uint)(*(int*)((nint)p+8)-*(int*)p>>2)){cdn(p,_Newsize);*(int*)((nint)p+4)=(int)cci(_First,_Newsize,(liblbx.BaseDatabaseValue**)*(int*)p,(std.ta*)p);}else{uint r=(uint)(*(int*)((nint)p+4)-*(int*)p>>2);if(_Newsize>r){memmove((void*)(*(int*)p),(void*)_First,r<<2);_First=(liblbx.BaseDatabaseValue**)((int)(r*4u)+(nint)_First);*(int*)((nint)p+4)=(int)cci(_First,_Newsize-r,(liblbx.BaseDatabaseValue**)*(int*)((nint)p+4),(std.ta*)p);}else{liblbx.BaseDatabaseValue**old_last=(liblbx.BaseDatabaseValue**)((int)(_Newsize*4u)+*(int*)p);ccl(_First,_Newsize,(liblbx.BaseDatabaseValue**)*(int*)p);*(int*)((nint)p+4)=(int)old_last;}}}

internal static unsafe liblbx.BaseDatabaseValue** caq(liblbx.BaseDatabaseValue** _Arg){return _Arg;}

internal static unsafe std.tb* cas(std.tb* p,std._One_then_variadic_args_t _unnamed_000,std.ta* _Val1){*(int*)p=0;*(int*)((nint)p+4)=0;*(int*)((nint)p+8)=0;return p;}

internal static unsafe std.fv* cau(std.fv* _Val){return _Val;}

internal static unsafe void cav(std.gi* _Left,std.gi* _Right){}

internal static unsafe std.sx* caw(std.sw* p){return(std.sx*)p;}

/// <summary>
/// Releases ownership: clears the holder and hands the old pointer to the caller, who must now free
/// it.
/// </summary>
internal static unsafe lbxcore.ILbx* cay(std.st* p){lbxcore.ILbx*old_value=(lbxcore.ILbx*)*(int*)p;*(int*)p=0;return old_value;}

internal static unsafe std.sy* cba(std.sy* p,std.sy* _Al){return p;}

internal static unsafe std.pz* cbb(std.pz* p,std.pz* _Al){return p;}

internal static unsafe std.pz* erq(std.lu* p){return(std.pz*)p;}

internal static unsafe std.sy* cbc(std.su* p){return(std.sy*)p;}

internal static unsafe std.sy* erx(std.su* p){return(std.sy*)p;}

/// <summary>
/// Frees the record-pointer vector using the same size and large-block rule as buz, then zeroes it.
/// </summary>
internal static unsafe void cbd(std.su* p){void* r;uint s,t;liblbx.DatabaseRecord*** x=(liblbx.DatabaseRecord***)((nint)p+4);if(*(int*)p!=0){s=(uint)(*(int*)((nint)p+8)-*(int*)p>>2<<2);r=(void*)*(int*)p;if(s>=4096u){s=s+35u;t=(uint)(*(int*)((nint)r-4));if(!((nuint)((nint)r-(int)t-4)>31u)){r=(void*)t;}else{_invoke_watson((char*)null,(char*)null,(char*)null,0u,0u);}}delete(r,s);*(int*)p=0;*(int*)x=0;*(int*)((nint)p+8)=0;}}

internal static unsafe std.ta* cbe(std.ta* p,std.ta* _Al){return p;}

internal static unsafe std.ta* cbf(std.sv* p){return(std.ta*)p;}

internal static unsafe std.ta* ery(std.sv* p){return(std.ta*)p;}

/// <summary>
/// Frees the value-pointer vector in the same way as cbd.
/// </summary>
internal static unsafe void cbg(std.sv* p){void* r;uint s,t;liblbx.BaseDatabaseValue*** x=(liblbx.BaseDatabaseValue***)((nint)p+4);if(*(int*)p!=0){s=(uint)(*(int*)((nint)p+8)-*(int*)p>>2<<2);r=(void*)*(int*)p;if(s>=4096u){s=s+35u;t=(uint)(*(int*)((nint)r-4));if(!((nuint)((nint)r-(int)t-4)>31u)){r=(void*)t;}else{_invoke_watson((char*)null,(char*)null,(char*)null,0u,0u);}}delete(r,s);*(int*)p=0;*(int*)x=0;*(int*)((nint)p+8)=0;}}

/// <summary>
/// Equal lengths are required first. Two empty records compare equal without calling brl, and
/// otherwise brl compares s chars and equality means it returned 0. Example: lengths 3 and 4 give
/// false at once.
/// </summary>
[return:MarshalAs(UnmanagedType.U1)]
internal static unsafe bool cbh(std.fv* p,std.fv* _Right){byte r;uint s;char*t;char* x=(char*)_Right;if((byte)((uint)(*(int*)((nint)_Right+20))>7?1:0)!=0){x=(char*)*(int*)_Right;}t=(char*)p;if((byte)((uint)(*(int*)((nint)p+20))>7?1:0)!=0){t=(char*)*(int*)p;}s=(uint)(*(int*)((nint)p+16));if((int)s!=*(int*)((nint)_Right+16)){r=0;}else if(s==0u){r=1;}else{r=(byte)(brl(t,x,s)==0?1:0);}return r!=0;}

/// <summary>
/// Same terminator scan as the char* overload of byb.
/// </summary>
internal static unsafe std.fv* cbi(std.fv* p,char* _Ptr){char* r=_Ptr;if(*(short*)_Ptr!=0){do r=(char*)((nint)r+2);while(*(short*)r!=0);}return ccy(p,_Ptr,(uint)(int)((long)((nint)r-(nint)_Ptr)>>1));}

internal static unsafe std.fv* cbi(std.fv* p,char* _Ptr,uint _Count){return ccy(p,_Ptr,_Count);}

[SpecialName]
internal static unsafe std.pz* bxm(std.pz* p,std.pz* A_0){return p;}

[SpecialName]
internal static unsafe std.sy* cbj(std.sy* p,std.sy* A_0){return p;}

[SpecialName]
internal static unsafe std.ta* cbk(std.ta* p,std.ta* A_0){return p;}

internal static unsafe std.fv** cbl(std.fv** _Arg){return _Arg;}

internal static unsafe std.fv* cbn(std.fv** _It){return(std.fv*)*(int*)_It;}

/// <summary>
/// Copy-assigns _Count 24-byte records pairwise through eru and returns the position just past the
/// last one written. With a count of 0 nothing is touched and _Dest is returned.
/// </summary>
internal static unsafe std.fv* cbo(std.fv* _First,uint _Count,std.fv* _Dest){if(_Count!=0u){do{eru(_Dest,_First);_Dest=(std.fv*)((nint)_Dest+24);_First=(std.fv*)((nint)_First+24);_Count=_Count-1u;}while(_Count!=0u);}return _Dest;}

internal static unsafe std.fv* cbp(std.fv* _Arg){return _Arg;}

/// <summary>
/// Builds at last with eqz with no capacity check, so the caller must make sure last is not at end.
/// </summary>
internal static unsafe std.fv* cbq(std.lu* _this,std.fv* r){eqz((std.fv*)*(int*)((nint)_this+4),r);std.fv*old_last=(std.fv*)*(int*)((nint)_this+4);*(int*)((nint)_this+4)=*(int*)((nint)_this+4)+24;return old_last;}

internal static unsafe std.pz* cbs(std.pz* _Arg){return _Arg;}

internal static unsafe std.fv** cbt(std.fv** _Arg){return _Arg;}

internal static unsafe liblbx.DatabaseRecord*** cbv(liblbx.DatabaseRecord*** _Arg){return _Arg;}

internal static unsafe liblbx.DatabaseRecord** cbx(liblbx.DatabaseRecord*** _It){return(liblbx.DatabaseRecord**)*(int*)_It;}

/// <summary>
/// Moves _Object_count four-byte pointers with memmove, so overlapping ranges are allowed, and
/// returns the end of the destination. Example: 3 pointers gives _Dest plus 12.
/// </summary>
internal static unsafe liblbx.DatabaseRecord** cby(liblbx.DatabaseRecord** _First,uint _Object_count,liblbx.DatabaseRecord** _Dest){uint r=_Object_count<<2;memmove((void*)_Dest,(void*)_First,r);return(liblbx.DatabaseRecord**)((nint)_Dest+(int)r);}}
