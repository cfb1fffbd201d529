/*
 * A native-layout struct whose static AssignAhp takes target and source pointers of its own type.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;

namespace NativeStd
{
	[NativeCppClass, DebugInfoInPDB]
	[MiscellaneousBits(64)]
	internal struct NativeAhpSlot
	{
		[SpecialName]
		public static unsafe void AssignAhp(NativeAhpSlot* target, NativeAhpSlot* source)
		{
		}
	}
}
