/*
 * Empty structs carrying NativeCppClassAttribute give managed signatures names for native
 * container, iterator, allocator and exception types. Having no fields, they let code pass a
 * pointer along but never read data through it.
 */
using System.Runtime.CompilerServices;

namespace NativeStd
{
	// Native C++ library types that managed code only handles through pointers.
	[NativeCppClass] internal struct AllocatorRef { }
	[NativeCppClass] internal struct ArgumentHolder { }
	/// <summary>
	/// The nested iterator and const_iterator types let a signature name a container's member types
	/// by the container they belong to.
	/// </summary>
	[NativeCppClass] internal struct DequeContainer { [NativeCppClass] internal struct iterator { } [NativeCppClass] internal struct const_iterator { } }
	[NativeCppClass] internal struct ExceptionMessageData { }
	[NativeCppClass] internal struct IteratorBase { }
	[NativeCppClass] internal struct ListContainer { [NativeCppClass] internal struct iterator { } [NativeCppClass] internal struct const_iterator { } }
	[NativeCppClass] internal struct ListContainer2 { [NativeCppClass] internal struct iterator { } [NativeCppClass] internal struct const_iterator { } }
	[NativeCppClass] internal struct ListVectorIterator { }
	/// <summary>
	/// _Node is nested the same way, so node pointers of each container stay distinct types.
	/// </summary>
	[NativeCppClass] internal struct NodeContainer { [NativeCppClass] internal struct _Node { } }
	[NativeCppClass] internal struct NodeValueStorage { }
	[NativeCppClass] internal struct RebindHelperA { }
	[NativeCppClass] internal struct RebindHelperB { }
	[NativeCppClass] internal struct RebindHelperC { }
	[NativeCppClass] internal struct RebindHelperD { }
	[NativeCppClass] internal struct TreeContainer { [NativeCppClass] internal struct _Node { } }
	[NativeCppClass] internal struct VectorContainer { }
	[NativeCppClass] internal struct VectorHeader { }
	[NativeCppClass] internal struct _Container_base { }
	[NativeCppClass] internal struct aaz { }
	[NativeCppClass] internal struct aby { }
	[NativeCppClass] internal struct acj { [NativeCppClass] internal struct _Node { } }
	[NativeCppClass] internal struct acs { }
	[NativeCppClass] internal struct act { }
	[NativeCppClass] internal struct acv { }
	[NativeCppClass] internal struct acy { }
	[NativeCppClass] internal struct ada { }
	[NativeCppClass] internal struct adf { }
	/// <summary>
	/// Lowercase like the native name, and distinct from System.Exception.
	/// </summary>
	[NativeCppClass] internal struct exception { }
}
