/*
 * A native-layout struct whose static AssignAcm takes target and source pointers of its own type.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;

namespace NativeStd
{
	[NativeCppClass, DebugInfoInPDB]
	[MiscellaneousBits(64)]
	internal struct NativeAcmSlot
	{
		[SpecialName]
		public static unsafe void AssignAcm(NativeAcmSlot* target, NativeAcmSlot* source)
		{
		}
	}
}
