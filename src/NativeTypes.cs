/*
 * Gives Windows handle, COM, MFC and C++ runtime types managed names, all as empty NativeCppClass
 * structs that are only pointed at. The file also holds two managed runtime types and one more
 * opaque struct under C4.Marshal.
 */
using System.Runtime.CompilerServices;

// Windows, MFC, COM and C++ runtime types that managed code only handles through pointers.
[NativeCppClass] internal struct Application { }
[NativeCppClass] internal struct CArchive { }
[NativeCppClass] internal struct CClientBusinessLogic { }
[NativeCppClass] internal struct CComVariant { }
[NativeCppClass] internal struct CDumpContext { }
[NativeCppClass] internal struct CFamilyTranslator { }
[NativeCppClass] internal struct CFileTimeSpan { }
[NativeCppClass] internal struct COldFamilyTranslator { }
[NativeCppClass] internal struct CPlex { }
[NativeCppClass] internal struct CPrivateCache { }
[NativeCppClass] internal struct CStringArray { }
/// <summary>
/// Windows handle types such as HINSTANCE, HKEY and HRSRC are pointers to these structs, so a
/// handle appears in a signature as a pointer to one of them.
/// </summary>
[NativeCppClass] internal struct HINSTANCE__ { }
[NativeCppClass] internal struct HKEY__ { }
[NativeCppClass] internal struct HRSRC__ { }
[NativeCppClass] internal struct IAtlStringMgr { }
[NativeCppClass] internal struct IUnknown { }
[NativeCppClass] internal struct LibraryAllocatorRef { }
[NativeCppClass] internal struct LibraryVector { }
[NativeCppClass] internal struct LibraryVectorIterator { }
[NativeCppClass] internal struct LibraryVectorTag { }
[NativeCppClass] internal struct VectorAllocatorRef { }
[NativeCppClass] internal struct VectorConstIterator { }
[NativeCppClass] internal struct VectorIterator { }
[NativeCppClass] internal struct VectorIteratorBase { }
[NativeCppClass] internal struct XMLNode { }
[NativeCppClass] internal struct XMLParser { }
[NativeCppClass] internal struct _Different_checked_iterator_base_type_tag { }
[NativeCppClass] internal struct _EXCEPTION_POINTERS { }
/// <summary>
/// This empty _GUID is not System.Guid; with no fields, nothing can be read through a pointer to
/// it.
/// </summary>
[NativeCppClass] internal struct _GUID { }
[NativeCppClass] internal struct _Iterator_base { }
[NativeCppClass] internal struct _RTL_CRITICAL_SECTION { }
[NativeCppClass] internal struct _Range_checked_iterator_tag { }
[NativeCppClass] internal struct _Scalar_ptr_iterator_tag { }
/// <summary>
/// Data_t is nested so that it is named through _bstr_t, its enclosing type.
/// </summary>
[NativeCppClass] internal struct _bstr_t { [NativeCppClass] internal struct Data_t { } }
[NativeCppClass] internal struct _s__ThrowInfo { }
[NativeCppClass] internal struct _variant_t { }
[NativeCppClass] internal struct di { }
[NativeCppClass] internal struct logic_error { }
[NativeCppClass] internal struct runtime_error { }
[NativeCppClass] internal struct tagVARIANT { }

namespace CrtImplementationDetails
{
	// The C++ runtime's own managed types.
	internal static class Progress { internal enum State { NotStarted, Started, Finished } }
	internal class ThisModule { }
}

namespace C4.Marshal
{
	/// <summary>
	/// Opaque like the rest, only kept in the C4.Marshal namespace.
	/// </summary>
	[NativeCppClass] internal struct ServerProxyProvider { }
}
