/*
 * Keeps one process-wide record in unmanaged memory that tracks which libraries exist and how two
 * library configurations, a main one and an inherited one, treat them, and declares the native and
 * Windows entry points the module calls. GetCentrum creates that record once, with two empty
 * configurations and no libraries. ReadLibraryConfigXml and ClearLibraryConfig fill or empty a
 * configuration. RefreshCentrum merges the server's library list with both configurations into one
 * Library record per long id. The managed accessors that take a Library* only read what the latest
 * RefreshCentrum wrote, so a configuration change shows there only after the next refresh.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Xml;
using ATL;
using C4;
using Translators;

internal partial class Module1
{
	/// <summary>
	/// FixedAddressValueType keeps each of these statics at one address for its whole lifetime, so
	/// native code can hold a pointer to it across garbage collections.
	/// </summary>
	[FixedAddressValueType]
	internal static int PendingCount;

	[FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State CurrentProgressState;

	[FixedAddressValueType]
	internal static bool IsProgressActive;

	[FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State PreviousProgressState;

	[FixedAddressValueType]
	internal static int ProgressStepCount;

	[FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State LastProgressState;

	[FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State TargetProgressState;

	[FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;

	/// <summary>
	/// The type is a pointer to parameterless function pointers, so the field addresses a block of
	/// callable entries rather than a single one.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static delegate*<void>* __onexitbegin_app_domain;

	[FixedAddressValueType]
	internal unsafe static delegate*<void>* __onexitend_app_domain;

	[FixedAddressValueType]
	internal unsafe static void* ExitListPointer;

	[FixedAddressValueType]
	internal static int ScopeCount;

	/// <summary>
	/// ThisCall passes p0 as the native object's this pointer. The other ctn overloads take the
	/// same first argument and differ only in their second one.
	/// </summary>
	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern AtlValueBlock* ctn(AtlValueBlock* p0);

	/// <summary>
	/// Returns the byte length stored in a BSTR, not counting the terminator. BSTRs built by
	/// SysAllocStringByteLen carry an exact byte count, which this call reads back.
	/// </summary>
	[DllImport("oleaut32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint SysStringByteLen(char* p0);

	/// <summary>
	/// Final step of the FindResourceW, LoadResource, LockResource chain. It turns a loaded
	/// resource handle into a pointer to the resource bytes.
	/// </summary>
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* LockResource(void* p0);

	/// <summary>
	/// Takes an HRESULT and raises a native OLE exception, so the call does not return to its
	/// caller normally.
	/// </summary>
	[DllImport("__Internal", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void AfxThrowOleException(int p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _com_issue_error(int p0);

	[DllImport("__Internal", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void delete(void* p0);

	[DllImport("__Internal", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void cto(void* p0);

	/// <summary>
	/// Sets the variant to VT_EMPTY. A destination must be in that state, or hold a valid value,
	/// before VariantCopy, because VariantCopy clears its destination first.
	/// </summary>
	[DllImport("oleaut32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void VariantInit(tagVARIANT* p0);

	[DllImport("__Internal", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void AfxThrowMemoryException();

	/// <summary>
	/// Copies p1 bytes from p0 into a new BSTR and returns null when allocation fails. The result
	/// belongs to the caller and is released with SysFreeString.
	/// </summary>
	[DllImport("oleaut32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern char* SysAllocStringByteLen(sbyte* p0, uint p1);

	/// <summary>
	/// HeapFree must be given this same heap handle for blocks allocated from the process heap. It
	/// returns nonzero on success.
	/// </summary>
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* GetProcessHeap();

	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern HINSTANCE__* GetModuleHandleW(char* p0);

	[DllImport("oleaut32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int VariantCopy(tagVARIANT* p0, tagVARIANT* p1);

	/// <summary>
	/// With SetLastError set, Marshal.GetLastWin32Error reports why a zero return happened.
	/// </summary>
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int HeapFree(void* p0, uint p1, void* p2);

	/// <summary>
	/// Atomically adds one and returns the new value. InterlockedDecrement is its counterpart.
	/// </summary>
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int InterlockedIncrement(int* p0);

	/// <summary>
	/// Takes the module handle and the resource handle from FindResourceW. Its result goes to
	/// LockResource.
	/// </summary>
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* LoadResource(HINSTANCE__* p0, HRSRC__* p1);

	/// <summary>
	/// p1 names the resource and p2 its type. A null result means the module has no such resource,
	/// and it must not be passed on to LoadResource.
	/// </summary>
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern HRSRC__* FindResourceW(HINSTANCE__* p0, char* p1, char* p2);

	/// <summary>
	/// Overloads of ctp share the exception pointer as their this argument and differ in what they
	/// take next. ctq takes that same pointer alone.
	/// </summary>
	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeStd.exception* ctp(NativeStd.exception* p0, NativeStd.exception* p1);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ctq(NativeStd.exception* p0);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern char* ctr(cl* p0);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern AtlValueBlock* ctn(AtlValueBlock* p0, AtlValueBlock* p1);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern AtlValueBlock* ctn(AtlValueBlock* p0, char* p1);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void cts(AtlValueBlock* p0);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern AtlValueBlock* ctt(AtlValueBlock* p0, char* p1);

	/// <summary>
	/// The other ctu overload takes an sbyte* as its second argument in place of another
	/// ExceptionMessageData*.
	/// </summary>
	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeStd.ExceptionMessageData* ctu(NativeStd.ExceptionMessageData* p0, NativeStd.ExceptionMessageData* p1);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ctv(NativeStd.ExceptionMessageData* p0);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern sbyte* ctw(NativeStd.ExceptionMessageData* p0);

	/// <summary>
	/// The second argument has the IAtlStringMgr* type that AfxGetStringManager returns.
	/// </summary>
	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern cl* ctx(cl* p0, IAtlStringMgr* p1);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void cty(cl* p0);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeStd.NativeEndPoint* ctz(NativeStd.NativeEndPoint* p0, NativeStd.NativeEndPoint* p1);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeStd.NativePqSlot* cua(NativeStd.NativePqSlot* p0, NativeStd.NativePqSlot* p1);

	/// <summary>
	/// A null BSTR is accepted and ignored.
	/// </summary>
	[DllImport("oleaut32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void SysFreeString(char* p0);

	/// <summary>
	/// The signatures chain together. cub returns a CClientBusinessLogic*, cuc turns one into a
	/// CPrivateCache*, and cuf takes that cache pointer as its first argument.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern CClientBusinessLogic* cub();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern CPrivateCache* cuc(CClientBusinessLogic* p0);

	[DllImport("__Internal", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern IAtlStringMgr* AfxGetStringManager();

	[DllImport("__Internal", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int __CxxQueryExceptionSize();

	[DllImport("__Internal", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int __CxxDetectRethrow(void* p0);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void cud(XMLNode* p0);

	/// <summary>
	/// U1 marshals the returned bool as a single byte. The same attribute is used on every
	/// bool-returning declaration here.
	/// </summary>
	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe static extern bool cue(XMLNode* p0, char* p1, CComBSTR* p2);

	[DllImport("__Internal", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void __CxxUnregisterExceptionObject(void* p0, int p1);

	[DllImport("__Internal", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern XMLNode* cuf(CPrivateCache* p0, XMLNode* p1, char* p2, char* p3);

	[DllImport("__Internal", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int __CxxRegisterExceptionObject(void* p0, void* p1);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeStd.ExceptionMessageData* ctu(NativeStd.ExceptionMessageData* p0, sbyte* p1);

	/// <summary>
	/// The @ prefix lets the C# keyword new serve as the method name.
	/// </summary>
	[DllImport("__Internal", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* @new(uint p0);

	/// <summary>
	/// Raises the native C++ exception described by p1 with p0 as the thrown object. Control does
	/// not come back from this call.
	/// </summary>
	[DllImport("__Internal", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

	/// <summary>
	/// Returns the single centrum, creating it on the first call. Every later call, from any
	/// thread, returns the same pointer. A fresh centrum has two empty configurations and no
	/// Library records until RefreshCentrum runs.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	public unsafe static Centrum* GetCentrum()
	{
		// The wrappers keep raw pointers, so the centrum and its configurations live in unmanaged
		// memory that never moves.
		lock (CentrumLock)
		{
			// The null test sits inside the lock, so two threads that arrive together cannot both
			// allocate and leave one centrum unreachable.
			if (TheCentrum == null)
			{
				// AllocHGlobal does not zero memory, so each field this code later reads is set
				// explicitly below.
				Centrum* centrum = (Centrum*)Marshal.AllocHGlobal(sizeof(Centrum));
				centrum->Main = NewLibraryConfig();
				centrum->Inherited = NewLibraryConfig();
				// With a null array and a zero count, FindLibrary returns null for every id, and
				// the first refresh allocates every Library.
				centrum->Libraries = null;
				centrum->LibraryCount = 0;
				// The pointer is stored only after the record is fully built, so a later caller
				// never sees a half-filled centrum.
				TheCentrum = centrum;
			}
			return TheCentrum;
		}
	}

	/// <summary>
	/// Returns false only when fetching the server's library list throws, and in that case the
	/// centrum is left exactly as it was. Otherwise it rebuilds the Libraries array from the server
	/// list and both configurations and returns true. Callers must not run it at the same time as
	/// other users of the same centrum, since it replaces Libraries without taking CentrumLock.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe static bool RefreshCentrum(Centrum* centrum)
	{
		CCServerProxies.Content.LibraryInfo[] serverLibraries;
		try
		{
			// The list is fetched with an anonymous security context, so only what that context
			// can see counts as available.
			serverLibraries = CCServerProxies.Content.ContentServiceMethods.GetLibraries(new Connectivity.Library.Common.ContentCenter.Objects.SignInUtil().GetAnonymousSecurityContext());
		}
		catch (Exception ex)
		{
			// The exception is written to debug output and goes no further.
			Debug.WriteLine(ex.ToString());
			return false;
		}
		// Every library on the server, then each long id that a configuration names and the
		// server lacks.
		Dictionary<int, CCServerProxies.Content.LibraryInfo> libraryInfos = new Dictionary<int, CCServerProxies.Content.LibraryInfo>();
		foreach (CCServerProxies.Content.LibraryInfo serverLibrary in serverLibraries)
		{
			// Add throws on a repeated key. A server list that repeats a LongId therefore makes
			// this method throw ArgumentException, because only the fetch above is inside the try.
			libraryInfos.Add(serverLibrary.LongId, serverLibrary);
		}
		// A separate list is built from the keys because the ids that only the configurations name
		// are appended to it.
		List<int> longIds = new List<int>(libraryInfos.Keys);
		foreach (CLibraryConfig* config in new CLibraryConfig*[] { centrum->Main, centrum->Inherited })
		{
			for (int i = 0; i < config->Count; i++)
			{
				// Contains is a linear check, so an id listed in both configurations, or twice in
				// one, is added only once.
				if (!longIds.Contains(config->Descriptions[i].LongId))
				{
					longIds.Add(config->Descriptions[i].LongId);
				}
			}
		}
		// Room for at least one pointer is requested, so even an empty id list yields a buffer.
		// LibraryCount stays 0 then, so that slot is never read.
		Library** libraries = (Library**)Marshal.AllocHGlobal(Math.Max(1, longIds.Count) * sizeof(Library*));
		for (int i = 0; i < longIds.Count; i++)
		{
			// A library met before keeps its memory, so pointers taken from an earlier refresh
			// stay valid.
			Library* library = FindLibrary(centrum, longIds[i]);
			if (library == null)
			{
				// A new Library starts as uninitialised memory. Every field is assigned below,
				// whichever branch produced it.
				library = (Library*)Marshal.AllocHGlobal(sizeof(Library));
			}
			CCServerProxies.Content.LibraryInfo serverLibrary;
			// For an id that only a configuration names, TryGetValue leaves serverLibrary null,
			// which drives the Available and Standard flags to false.
			libraryInfos.TryGetValue(longIds[i], out serverLibrary);
			CLibraryDescription* main = FindDescription(centrum->Main, longIds[i]);
			CLibraryDescription* inherited = FindDescription(centrum->Inherited, longIds[i]);
			library->LongId = longIds[i];
			// Example: the server lists ids 5 and 7, Main holds 7 and 9 with 9 marked read-only,
			// and Inherited is empty. Library 5 becomes Available but not Configured. Library 7
			// becomes Available, ConfiguredAsMain and Configured. Library 9 becomes neither
			// Available nor Standard, but ConfiguredAsMain, Configured and ReadOnly.
			library->Available = serverLibrary != null;
			// Standard can only be true for a library the server lists. A configuration cannot set
			// it.
			library->Standard = serverLibrary != null && serverLibrary.IsStandard;
			library->ConfiguredAsMain = main != null;
			library->ConfiguredAsInherited = inherited != null;
			library->Configured = main != null || inherited != null;
			// ReadOnly is set when any one source says so: the server, the main description or the
			// inherited description. No source can clear a read-only mark that another source set.
			library->ReadOnly = (serverLibrary != null && serverLibrary.IsReadOnly) || (main != null && main->ReadOnly) || (inherited != null && inherited->ReadOnly);
			libraries[i] = library;
		}
		// Only the old pointer array is freed, not the Library records it held, since records for
		// surviving ids are reused. On the first refresh Libraries is null, and FreeHGlobal
		// ignores a zero pointer.
		Marshal.FreeHGlobal((IntPtr)centrum->Libraries);
		centrum->Libraries = libraries;
		// The count is updated together with the new array, so FindLibrary never walks past the
		// end of the array it reads.
		centrum->LibraryCount = longIds.Count;
		return true;
	}

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe static extern bool cui(Centrum* p0, NativeStd.VectorHeader* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe static extern bool cuj(Centrum* p0, NativeStd.VectorHeader* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern Library* cuk(Centrum* p0, AtlValueBlock* p1);

	/// <summary>
	/// Returns the shared main configuration itself, not a copy. ReadLibraryConfigXml or
	/// ClearLibraryConfig on this pointer changes what the next RefreshCentrum sees.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	public unsafe static CLibraryConfig* GetMainLibraryConfig(Centrum* centrum)
	{
		return centrum->Main;
	}

	/// <summary>
	/// Returns the shared inherited configuration. Inherited ids feed the same flags as main ones,
	/// except for ConfiguredAsMain.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	public unsafe static CLibraryConfig* GetInheritedLibraryConfig(Centrum* centrum)
	{
		return centrum->Inherited;
	}

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern AtlValueBlock* cun(Centrum* p0, AtlValueBlock* p1);

	[DllImport("__Internal", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _invalid_parameter_noinfo();

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeStd.exception* ctp(NativeStd.exception* p0, sbyte** p1);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeStd.exception* ctp(NativeStd.exception* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern AtlValueBlock* cuo(Library* p0, AtlValueBlock* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern AtlValueBlock* cup(Library* p0, AtlValueBlock* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern AtlValueBlock* cuq(Library* p0, AtlValueBlock* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern AtlValueBlock* cur(Library* p0, AtlValueBlock* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern AtlValueBlock* cus(Library* p0, AtlValueBlock* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern AtlValueBlock* cut(Library* p0, AtlValueBlock* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern AtlValueBlock* cuu(Library* p0, AtlValueBlock* p1);

	/// <summary>
	/// These accessors read values fixed at the last RefreshCentrum. A configuration reloaded since
	/// then is not reflected until the next refresh.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	public unsafe static int GetLibraryLongId(Library* library)
	{
		return library->LongId;
	}

	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe static bool IsLibraryReadOnly(Library* library)
	{
		return library->ReadOnly;
	}

	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe static bool IsLibraryConfigured(Library* library)
	{
		// True when either configuration names the id, so it equals ConfiguredAsMain or
		// ConfiguredAsInherited.
		return library->Configured;
	}

	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe static bool IsLibraryConfiguredAsMain(Library* library)
	{
		return library->ConfiguredAsMain;
	}

	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe static bool IsLibraryConfiguredAsInherited(Library* library)
	{
		return library->ConfiguredAsInherited;
	}

	/// <summary>
	/// This native overload is picked when the argument is an AtlValueBlock*. The managed one below
	/// is picked for a Library*.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe static extern bool IsLibraryStandard(AtlValueBlock* p0);

	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe static bool IsLibraryStandard(Library* library)
	{
		return library->Standard;
	}

	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe static bool IsLibraryAvailable(Library* library)
	{
		// False for an id that only a configuration names, or one missing from the server's latest
		// list.
		return library->Available;
	}

	/// <summary>
	/// Replaces the configuration's descriptions with those read from a null-terminated UTF-16 XML
	/// string. It returns 0 on success. Malformed XML returns the failure code described inside,
	/// while other errors raised while reading attributes reach the caller as exceptions.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	public unsafe static int ReadLibraryConfigXml(CLibraryConfig* config, char* xml)
	{
		XmlDocument document = new XmlDocument();
		try
		{
			// The string is read up to the first null character.
			document.LoadXml(new string(xml));
		}
		catch (XmlException ex)
		{
			Debug.WriteLine(ex.ToString());
			// E_FAIL, and the configuration keeps what it held.
			return unchecked((int)0x80004005);
		}
		// The path matches Library elements at any depth, in document order. Repeated LongIds are
		// all kept, and FindDescription then returns the first of them.
		XmlNodeList libraryNodes = document.SelectNodes("//Library");
		// Room for at least one description is requested, so a document without Library elements
		// still yields a buffer. Count becomes 0, so that slot is never read.
		CLibraryDescription* descriptions = (CLibraryDescription*)Marshal.AllocHGlobal(Math.Max(1, libraryNodes.Count) * sizeof(CLibraryDescription));
		for (int i = 0; i < libraryNodes.Count; i++)
		{
			XmlElement libraryElement = (XmlElement)libraryNodes[i];
			// A missing or non-numeric LongId makes int.Parse throw FormatException, which is not
			// caught here. The swap below has not happened yet in that case, so the configuration
			// keeps its previous descriptions.
			descriptions[i].LongId = int.Parse(libraryElement.GetAttribute("LongId"));
			// A missing ReadOnly attribute reads as false.
			descriptions[i].ReadOnly = libraryElement.GetAttribute("ReadOnly") == "true";
		}
		// The old array is released only after the new one is complete. On a fresh configuration
		// Descriptions is null, and FreeHGlobal ignores a zero pointer.
		Marshal.FreeHGlobal((IntPtr)config->Descriptions);
		config->Descriptions = descriptions;
		config->Count = libraryNodes.Count;
		return 0;
	}

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int cvd(CLibraryConfig* p0, char** p1);

	/// <summary>
	/// Empties a configuration but keeps its record, so the centrum's Main and Inherited pointers
	/// stay valid. Libraries keep their old flags until the next RefreshCentrum.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	public unsafe static void ClearLibraryConfig(CLibraryConfig* config)
	{
		Marshal.FreeHGlobal((IntPtr)config->Descriptions);
		// Setting Descriptions to null makes a later free harmless. With Count at 0,
		// FindDescription finds nothing.
		config->Descriptions = null;
		config->Count = 0;
	}

	/// <summary>
	/// Guards only the lazy creation in GetCentrum.
	/// </summary>
	private static readonly object CentrumLock = new object();

	/// <summary>
	/// Null until the first GetCentrum call, and after that the single record that every caller
	/// shares.
	/// </summary>
	private unsafe static Centrum* TheCentrum;

	/// <summary>
	/// Allocates an empty configuration record in unmanaged memory. Null descriptions with a zero
	/// count are the empty state that every reader here accepts.
	/// </summary>
	private unsafe static CLibraryConfig* NewLibraryConfig()
	{
		CLibraryConfig* config = (CLibraryConfig*)Marshal.AllocHGlobal(sizeof(CLibraryConfig));
		config->Descriptions = null;
		config->Count = 0;
		return config;
	}

	/// <summary>
	/// Performs a linear search of the current Libraries array and returns the existing record for
	/// longId, or null. RefreshCentrum calls it once per id, so a refresh costs time proportional
	/// to the product of the two counts.
	/// </summary>
	private unsafe static Library* FindLibrary(Centrum* centrum, int longId)
	{
		for (int i = 0; i < centrum->LibraryCount; i++)
		{
			if (centrum->Libraries[i]->LongId == longId)
			{
				return centrum->Libraries[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Performs a linear search of the description array and returns a pointer to the first entry
	/// with that longId, or null.
	/// </summary>
	private unsafe static CLibraryDescription* FindDescription(CLibraryConfig* config, int longId)
	{
		for (int i = 0; i < config->Count; i++)
		{
			if (config->Descriptions[i].LongId == longId)
			{
				// The pointer points into the configuration's array. It stops being valid once
				// ReadLibraryConfigXml or ClearLibraryConfig frees that array, so RefreshCentrum
				// reads it straight away and does not keep it.
				return config->Descriptions + i;
			}
		}
		return null;
	}

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe static extern bool cvf(CLibraryConfig* p0, AtlValueBlock* p1, CLibraryDescription** p2);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe static extern bool cvf(CLibraryConfig* p0, AtlValueBlock* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern CLibraryDescription* cvg(CLibraryDescription* p0, AtlValueBlock* p1, AtlValueBlock* p2, AtlValueBlock* p3, AtlValueBlock* p4, bool* p5);

	/// <summary>
	/// p1 is the destination size and p3 the count to move. The ranges may overlap, and a nonzero
	/// return means nothing was guaranteed to be copied. memcpy_s takes the same arguments but not
	/// overlapping ranges.
	/// </summary>
	[DllImport("__Internal", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int memmove_s(void* p0, uint p1, void* p2, uint p3);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void cvh(cl* p0);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe static extern bool cvi(cl* p0);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern AtlValueBlock* ctt(AtlValueBlock* p0, AtlValueBlock* p1);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern AtlValueBlock* cvj(AtlValueBlock* p0);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern char* cvk(AtlValueBlock* p0);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int cvl(AtlValueBlock* p0, char* p1);

	[DllImport("__Internal", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void AfxThrowInvalidArgException();

	/// <summary>
	/// Releases the resources of an initialised critical section, which must not be owned or
	/// entered afterwards.
	/// </summary>
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

	/// <summary>
	/// Returns an HRESULT.
	/// </summary>
	[DllImport("ole32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int OleRun(IUnknown* p0);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern XMLNode* cvn(XMLNode* p0);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe static extern bool cvo(XMLNode* p0, char* p1, char* p2);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe static extern bool cue(XMLNode* p0, char* p1, AtlValueBlock* p2);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern XMLNode* cvp(XMLNode* p0, XMLNode* p1, char* p2, char* p3, char* p4, char* p5, char* p6, char* p7, char* p8, char* p9);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe static extern bool cvq(XMLNode* p0, char* p1, XMLNode* p2);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern XMLNode* cvr(XMLNode* p0, XMLNode* p1, XMLNode* p2);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern CStringArray* cvs(CStringArray* p0);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void cvt(CStringArray* p0, int p1, AtlValueBlock* p2);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void cvu(CStringArray* p0);

	/// <summary>
	/// p2 is a locale identifier and p3 holds comparison flags. The result is one of the VARCMP
	/// values: less, equal, greater or null.
	/// </summary>
	[DllImport("oleaut32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int VarBstrCmp(char* p0, char* p1, uint p2, uint p3);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern XMLParser* cvv(XMLParser* p0);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void cvw(XMLParser* p0);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe static extern bool cvx(XMLParser* p0, char** p1);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe static extern bool cvx(XMLParser* p0, CComBSTR* p1);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe static extern bool cvy(XMLParser* p0, char* p1);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe static extern bool cvz(XMLParser* p0, char* p1);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern XMLNode* cwa(XMLParser* p0, XMLNode* p1);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern XMLNode* cwb(XMLParser* p0, XMLNode* p1, char* p2, char* p3, char* p4, char* p5, char* p6, char* p7);

	/// <summary>
	/// Atomically subtracts one and returns the new value, so a caller can spot the transition to
	/// zero.
	/// </summary>
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int InterlockedDecrement(int* p0);

	/// <summary>
	/// p1 is the aggregating outer object, or null. On success p4 receives the requested interface
	/// pointer, which the caller must later release.
	/// </summary>
	[DllImport("ole32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int CoCreateInstance(_GUID* p0, IUnknown* p1, uint p2, _GUID* p3, void** p4);

	/// <summary>
	/// Copies a null-terminated UTF-16 string into a new BSTR, which is released with
	/// SysFreeString.
	/// </summary>
	[DllImport("oleaut32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern char* SysAllocString(char* p0);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern AtlValueBlock* ctn(AtlValueBlock* p0, sbyte* p1);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern AtlValueBlock* cwc(AtlValueBlock* p0, char* p1);

	[DllImport("__Internal", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern Application* GetInventorApplication();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int cwd(char* p0, char* p1, char* p2, Application* p3, AtlValueBlock* p4);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int cwd(char* p0, char* p1, Application* p2, AtlValueBlock* p3);

	[DllImport("__Internal", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int cwe(char* p0, char** p1);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint cwf(CArchive* p0, void* p1, uint p2);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void cwg(CArchive* p0, void* p1, uint p2);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint cwh(CArchive* p0);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void cwi(CArchive* p0, uint p1);

	[DllImport("__Internal", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void cwj(CArchive* p0, AtlValueBlock* p1, int p2);

	[DllImport("__Internal", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int memcpy_s(void* p0, uint p1, void* p2, uint p3);

	[DllImport("__Internal", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern CPlex* cwk(CPlex** p0, uint p1, uint p2);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void cwl(CPlex* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void cwm(CFamilyTranslator* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void cwn(COldFamilyTranslator* p0);

	[DllImport("__Internal", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint cwo(char* p0);

	[DllImport("__Internal", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void AfxThrowArchiveException(int p0, char* p1);

	[DllImport("__Internal", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* cwp(uint p0);

	[DllImport("__Internal", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int cwq(cl* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int InternalDllMain(HINSTANCE__* p0, uint p1, void* p2);

	[DllImport("__Internal", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int AfxIsModuleDll();

	[DllImport("__Internal", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern HINSTANCE__* AfxGetInstanceHandleHelper();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int RawDllMain(HINSTANCE__* p0, uint p1, void* p2);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* _getFiberPtrId();

	/// <summary>
	/// Ends the process with a runtime error message selected by p0, and does not return.
	/// </summary>
	[DllImport("__Internal", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _amsg_exit(int p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void __security_init_cookie();

	/// <summary>
	/// Suspends the calling thread for p0 milliseconds.
	/// </summary>
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void Sleep(uint p0);

	[DllImport("__Internal", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void cwr(string p0, Exception p1);

	/// <summary>
	/// With the default DllImport character set, the string is passed as a null-terminated ANSI
	/// copy.
	/// </summary>
	[DllImport("__Internal", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void cwr(string p0);

	[DllImport("__Internal", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void cws();

	[DllImport("__Internal", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void cwt(Exception p0, Exception p1);

	[DllImport("__Internal", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void cwu(EventHandler p0);

	[DllImport("__Internal", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _cexit();

	[DllImport("__Internal", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void terminate();

	[DllImport("__Internal", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

	/// <summary>
	/// _decode_pointer reverses _encode_pointer, and _encoded_null gives the encoded form of a null
	/// pointer for comparisons.
	/// </summary>
	[DllImport("__Internal", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* _encode_pointer(void* p0);

	[DllImport("__Internal", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* _decode_pointer(void* p0);

	[DllImport("__Internal", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* _encoded_null();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void bmz();

	/// <summary>
	/// Returns a pointer to pointers of the namespace-qualified Library type, which the C4
	/// qualifier selects by name.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern C4.Library** bnb(NativeStd.NativeVhSlot* p0, uint p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void bqr();

	/// <summary>
	/// Returns a pointer to CLibraryDescription pointers, the same description type that
	/// configurations hold.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern CLibraryDescription** bqt(NativeStd.NativeYrSlot* p0, uint p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeStd.TreeContainer._Node* bzw(NativeStd.DequeContainer* p0, AtlValueBlock* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeStd.ListContainer2.const_iterator* cbb(NativeStd.ListContainer2.const_iterator* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeStd.ListContainer.const_iterator* cbo(NativeStd.ListContainer.const_iterator* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeStd.DequeContainer.const_iterator* ccm(NativeStd.DequeContainer.const_iterator* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeStd.DequeContainer.const_iterator* ccl(NativeStd.DequeContainer.const_iterator* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void cdt(NativeStd.acj._Node* p0);

	/// <summary>
	/// Adds a function to the module's exit list, which runs when the module unloads.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int _atexit_m(delegate*<void> p0);

	/// <summary>
	/// Takes no arguments and returns nothing, like bmz and bqr.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void btx();
}
