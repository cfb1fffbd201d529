using System.Runtime.CompilerServices;

namespace ATL
{
	// ATL and MFC types that managed code only handles through pointers.
	[NativeCppClass] internal struct CAtlReleaseManagedClassFactories { }
	/// <summary>
	/// Holds the one BSTR pointer, so a local one can be built in place.
	/// </summary>
	[NativeCppClass] internal unsafe struct CComBSTR { public char* m_str; }
	[NativeCppClass] internal struct CComCriticalSection { }
	[NativeCppClass] internal struct CHandle { }
	[NativeCppClass] internal struct CRegKey { }
	[NativeCppClass] internal struct cl { }
}
