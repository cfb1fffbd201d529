/*
 * Wraps a native Centrum pointer taken from Module1.GetCentrum at construction. The config getters
 * wrap the native main or inherited library config in ManagedLibraryConfig.
 */
using System.Runtime.InteropServices;

namespace C4
{
	public class ManagedCentrum
	{
		private unsafe Centrum* mpCentrum;
		public unsafe ManagedCentrum()
		{
			mpCentrum = Module1.GetCentrum();
		}

		// public methods
		public unsafe ManagedLibraryConfig GetLibraryConfig()
		{
			return new ManagedLibraryConfig(Module1.GetMainLibraryConfig(mpCentrum));
		}

		public unsafe ManagedLibraryConfig GetLibraryConfigInherited()
		{
			return new ManagedLibraryConfig(Module1.GetInheritedLibraryConfig(mpCentrum));
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Refresh()
		{
			Centrum* pCentrum = mpCentrum;
			// A null pointer returns false without a native call.
			if (pCentrum == null)
			{
				return false;
			}
			return Module1.RefreshCentrum(pCentrum);
		}
	}
}
