/*
 * Wraps a caller-supplied native CLibraryDescription pointer and reads its ReadOnly member
 * directly through that pointer.
 */
using System.Runtime.InteropServices;

namespace C4
{
	public class ManagedLibraryDescription
	{
		private unsafe CLibraryDescription * m_pLibraryDescription;

		// default constructor not allowed

		public unsafe ManagedLibraryDescription(CLibraryDescription * pLibraryDescription)
		{
			m_pLibraryDescription = pLibraryDescription;
		}

		// properties
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool GetIsReadOnly()
		{
			return m_pLibraryDescription->ReadOnly;
		}
	}
}
