using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;

internal partial class Module1
{
	/// <summary>
	/// Reports whether the shared lock object has been created; every lock and scope helper below
	/// depends on it.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasLockObject()
	{
		return GetLockObject() != null;
	}

	/// <summary>
	/// Scopes nest. The first entry creates the lock object and resets the count, and later entries
	/// only increment it.
	/// </summary>
	[DebuggerStepThrough]
	internal static unsafe void EnterCrtScope()
	{
		if (!HasLockObject())
		{
			object lockObject = new object();
			// The exit list is cleared before the lock object is published, so a new scope never
			// sees a stale list.
			ExitListPointer = null;
			SetLockObject(lockObject);
			ScopeCount = 0;
		}
		ScopeCount += 1;
	}

	/// <summary>
	/// Each call must pair with EnterCrtScope. When the count returns to zero, ClearLockObject is
	/// called.
	/// </summary>
	[DebuggerStepThrough]
	internal static void LeaveCrtScope()
	{
		ScopeCount -= 1;
		if (ScopeCount == 0)
		{
			ClearLockObject();
		}
	}

	[DebuggerStepThrough]
	internal static void EnterLock()
	{
		Monitor.Enter(GetLockObject());
	}

	[DebuggerStepThrough]
	internal static void ExitLock()
	{
		Monitor.Exit(GetLockObject());
	}

	/// <summary>
	/// Takes the lock only when the lock object exists. It returns false instead of throwing when
	/// no scope is open.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryEnterLock()
	{
		bool entered = false;
		if (HasLockObject())
		{
			Monitor.Enter(GetLockObject());
			entered = true;
		}
		return entered;
	}

	/// <summary>
	/// Releases only when the lock object exists. The caller must hold the lock, or Monitor.Exit
	/// throws.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryExitLock()
	{
		bool exited = false;
		if (HasLockObject())
		{
			Monitor.Exit(GetLockObject());
			exited = true;
		}
		return exited;
	}

	/// <summary>
	/// Enters a scope and reports whether a lock object now exists.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool EnterCrtScopeChecked()
	{
		EnterCrtScope();
		return HasLockObject();
	}

	[DebuggerStepThrough]
	internal static void ReleaseCrtScope()
	{
		ScopeCount -= 1;
		if (ScopeCount == 0)
		{
			ClearLockObject();
		}
	}

	/// <summary>
	/// Allocates room for 32 pointer-sized entries, as many as the size it records. Begin and end
	/// start equal, so the list is empty.
	/// </summary>
	[DebuggerStepThrough]
	internal static unsafe int _initatexit_m()
	{
		int result = 0;
		if (EnterCrtScopeChecked())
		{
			IntPtr buffer = Marshal.AllocHGlobal(32 * IntPtr.Size);
			__onexitbegin_m = (delegate*<void>*)_encode_pointer(buffer.ToPointer());
			__onexitend_m = __onexitbegin_m;
			__exit_list_size = 32u;
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Same setup as _initatexit_m, but it returns 1 even when no lock object exists.
	/// </summary>
	[DebuggerStepThrough]
	internal static unsafe int _initatexit_app_domain()
	{
		if (EnterCrtScopeChecked())
		{
			IntPtr buffer = Marshal.AllocHGlobal(32 * IntPtr.Size);
			__onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(buffer.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}
		return 1;
	}

	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// The token is treated as a metadata method token of this module and resolved to a callable
	/// native entry point.
	/// </summary>
	[DebuggerStepThrough]
	internal static unsafe delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
	{
		ModuleHandle moduleHandle = GetThisModuleHandle();
		RuntimeMethodHandle methodHandle = moduleHandle.ResolveMethodHandle((int)methodToken);
		IntPtr functionPointer = methodHandle.GetFunctionPointer();
		return (delegate*<void*>)functionPointer.ToPointer();
	}

	/// <summary>
	/// The lock object that every CRT scope and lock helper above uses; null until a scope opens.
	/// </summary>
	private static object LockObject;

	/// <summary>
	/// The module exit list: its begin and end, encoded as _initatexit_m stores them, and its size
	/// in slots, like __onexitbegin_app_domain and its siblings.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static delegate*<void>* __onexitbegin_m;

	[FixedAddressValueType]
	internal unsafe static delegate*<void>* __onexitend_m;

	[FixedAddressValueType]
	internal static uint __exit_list_size;

	[DebuggerStepThrough]
	internal static object GetLockObject()
	{
		return LockObject;
	}

	[DebuggerStepThrough]
	internal static void SetLockObject(object lockObject)
	{
		LockObject = lockObject;
	}

	/// <summary>
	/// Drops the lock object when the last scope ends.
	/// </summary>
	[DebuggerStepThrough]
	internal static void ClearLockObject()
	{
		LockObject = null;
	}
}
