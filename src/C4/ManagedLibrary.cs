/*
 * Wraps a native Library pointer supplied by the caller. Each getter passes that pointer to a
 * matching Module1 function and returns its result, and bool results are marshalled as one byte.
 */
using System.Runtime.InteropServices;

namespace C4
{
	public class ManagedLibrary
	{
		private unsafe Library* mpLibrary;

		//default constructor not allowed

		public unsafe ManagedLibrary(Library* pLibrary)
		{
			// Stored without a null check and never released here, so the pointer must stay valid
			// for as long as the wrapper is used.
			mpLibrary = pLibrary;
		}

		// properties
		public unsafe int GetLongId()
		{
			return Module1.GetLibraryLongId(mpLibrary);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool GetIsReadOnly()
		{
			return Module1.IsLibraryReadOnly(mpLibrary);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool GetIsConfigured()
		{
			return Module1.IsLibraryConfigured(mpLibrary);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool GetIsConfiguredAsMain()
		{
			return Module1.IsLibraryConfiguredAsMain(mpLibrary);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool GetIsConfiguredAsInherited()
		{
			return Module1.IsLibraryConfiguredAsInherited(mpLibrary);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool GetIsAvailable()
		{
			return Module1.IsLibraryAvailable(mpLibrary);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool GetIsStandard()
		{
			return Module1.IsLibraryStandard(mpLibrary);
		}
	}
}
