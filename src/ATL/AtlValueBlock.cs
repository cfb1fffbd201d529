/*
 * A four-byte native-layout value type whose assignment and destruction pass the struct pointers
 * on to Module1.ctn and Module1.cts respectively.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ATL
{
	[MiscellaneousBits(64), NativeCppClass]
	[DebugInfoInPDB, StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct AtlValueBlock
	{
		[SpecialName]
		public static unsafe void Assign(AtlValueBlock* target, AtlValueBlock* source)
		{
			Module1.ctn(target, source);
		}

		[SpecialName]
		public static unsafe void Destroy(AtlValueBlock* target)
		{
			Module1.cts(target);
		}
	}
}
