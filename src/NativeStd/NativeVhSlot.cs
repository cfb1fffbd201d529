/*
 * A native-layout struct whose static AssignVh takes target and source pointers of its own type.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;

namespace NativeStd
{
	[MiscellaneousBits(64), NativeCppClass]
	[DebugInfoInPDB]
	internal struct NativeVhSlot
	{
		[SpecialName]
		public static unsafe void AssignVh(NativeVhSlot* target, NativeVhSlot* source)
		{
		}
	}
}
