/*
 * A native-layout struct whose static AssignPf takes target and source pointers of its own type.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;

namespace NativeStd
{
	[NativeCppClass, MiscellaneousBits(64)]
	[DebugInfoInPDB]
	internal struct NativePfSlot
	{
		[SpecialName]
		public static unsafe void AssignPf(NativePfSlot* target, NativePfSlot* source)
		{
		}
	}
}
