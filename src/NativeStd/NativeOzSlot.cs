/*
 * A native-layout struct whose static AssignOz takes target and source pointers of its own type.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;

namespace NativeStd
{
	[NativeCppClass, MiscellaneousBits(64)]
	[DebugInfoInPDB]
	internal struct NativeOzSlot
	{
		[SpecialName]
		public static unsafe void AssignOz(NativeOzSlot* target, NativeOzSlot* source)
		{
		}
	}
}
