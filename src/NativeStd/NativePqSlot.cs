/*
 * A native-layout struct whose static AssignPq passes the target pointer, then the source pointer,
 * to Module1.cua.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;

namespace NativeStd
{
	[MiscellaneousBits(64)]
	[NativeCppClass, DebugInfoInPDB]
	internal struct NativePqSlot
	{
		[SpecialName]
		public static unsafe void AssignPq(NativePqSlot* target, NativePqSlot* source)
		{
			Module1.cua(target, source);
		}
	}
}
