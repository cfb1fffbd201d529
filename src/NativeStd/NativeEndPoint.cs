/*
 * A native-layout struct whose static Assign passes the target pointer, then the source pointer,
 * to Module1.ctz.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;

namespace NativeStd
{
	[DebugInfoInPDB, NativeCppClass]
	[MiscellaneousBits(64)]
	internal struct NativeEndPoint
	{
		[SpecialName]
		public static unsafe void Assign(NativeEndPoint* target, NativeEndPoint* source)
		{
			Module1.ctz(target, source);
		}
	}
}
