using System.Runtime.InteropServices;

namespace C4
{
	/// <summary>
	/// One library that a configuration names. It lives in unmanaged memory that never moves.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	public struct CLibraryDescription
	{
		[FieldOffset(0)]
		public int LongId;

		// Module1.HasLibraryFlag reads this byte by its offset.
		[FieldOffset(16)]
		public bool ReadOnly;
	}

	/// <summary>
	/// The descriptions read from one configuration.
	/// </summary>
	public unsafe struct CLibraryConfig
	{
		public CLibraryDescription* Descriptions;

		public int Count;
	}

	/// <summary>
	/// One library that the centrum knows.
	/// </summary>
	public struct Library
	{
		public int LongId;

		public bool ReadOnly;

		public bool Configured;

		public bool ConfiguredAsMain;

		public bool ConfiguredAsInherited;

		public bool Available;

		public bool Standard;
	}

	/// <summary>
	/// The main and the inherited configuration, and the libraries that the last refresh found.
	/// </summary>
	public unsafe struct Centrum
	{
		public CLibraryConfig* Main;

		public CLibraryConfig* Inherited;

		public Library** Libraries;

		public int LibraryCount;
	}
}
