using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// The state and stages of the module's start and unload that Module1.cs reads.
internal partial class Module1
{
	// uint.MaxValue while no loader call runs; managed code never runs inside one here.
	[FixedAddressValueType]
	internal static uint __native_dllmain_reason = uint.MaxValue;

	[FixedAddressValueType]
	internal static uint __native_vcclrit_reason = uint.MaxValue;

	[FixedAddressValueType]
	internal static __enative_startup_state __native_startup_state;

	// The stages of the start that are done, whether this module started the C runtime, and how
	// many domains are initialized.
	[FixedAddressValueType]
	internal static bool isPerProcessInitialized;

	[FixedAddressValueType]
	internal static bool isNativeInitialized;

	[FixedAddressValueType]
	internal static bool startedNativeRuntime;

	[FixedAddressValueType]
	internal static bool isInitialized;

	[FixedAddressValueType]
	internal static int initializedDomainCount;

	// The module's exit list, stored encoded like the app-domain list.
	[FixedAddressValueType]
	internal static unsafe void** __onexitbegin_m;

	[FixedAddressValueType]
	internal static unsafe void** __onexitend_m;

	[FixedAddressValueType]
	internal static uint __exit_list_size_m;

	// The head of the list of registered facets.
	[FixedAddressValueType]
	internal static unsafe std._Fac_node* _Fac_head;

	// The module has a per-process stage: its exit lists and lock.
	internal static bool HasPerProcessStage()
	{
		return true;
	}

	// The module has native code, so the C runtime's start is a stage of its own.
	internal static bool HasNativeStage()
	{
		return true;
	}

	// The default domain's initialization: the per-process stage once, then the native stage. The C
	// runtime is started here unless it already was; a start still in progress is a conflict.
	internal static void InitializeDefaultDomain()
	{
		if (Module1.HasPerProcessStage() && !Module1.isPerProcessInitialized)
		{
			Module1.isPerProcessInitialized = true;
		}
		if (Module1.HasNativeStage() && !Module1.isNativeInitialized)
		{
			if (Module1.__native_startup_state == __enative_startup_state.__initializing)
			{
				throw new InvalidOperationException("The C runtime is already being started.");
			}
			if (Module1.__native_startup_state == __enative_startup_state.__uninitialized)
			{
				Module1.__native_startup_state = __enative_startup_state.__initialized;
				Module1.startedNativeRuntime = true;
			}
			Module1.isNativeInitialized = true;
		}
	}

	// Initialize's body. Each stage sets the message that a failure in it reports.
	internal unsafe static void InitializeCore(CrtImplementationDetails.LanguageSupport* languageSupport)
	{
		Module1.InitializeDefaultAppDomain(languageSupport);
		Module1._initatexit_m();
		Module1._initatexit_app_domain();
		Module1.InitializeUninitializer(languageSupport);
		Module1.isUnloadHandlerActive = 1;
		Module1.isInitialized = true;
	}

	// The final shutdown, run by the last domain to unload.
	internal unsafe static void FinalShutdown()
	{
		Module1.UninitializeDefaultDomain(null);
	}

	internal unsafe static void _app_exit_callback()
	{
		Module1.RunExitList(ref Module1.__onexitbegin_app_domain, ref Module1.__onexitend_app_domain);
	}

	internal unsafe static void _exit_callback()
	{
		Module1.RunExitList(ref Module1.__onexitbegin_m, ref Module1.__onexitend_m);
	}

	// Runs an exit list, last registered first, then frees it and drops the lock reference that
	// its initialization took. A list that is not there runs nothing.
	internal unsafe static void RunExitList(ref void** begin, ref void** end)
	{
		if (begin == null)
		{
			return;
		}
		void** first = (void**)Module1._decode_pointer(begin);
		for (void** p = (void**)Module1._decode_pointer(end) - 1; p >= first; p--)
		{
			((delegate*<void>)Module1._decode_pointer(*p))();
		}
		Marshal.FreeHGlobal((IntPtr)first);
		begin = null;
		end = null;
		Module1.ReleaseLock();
	}

	// Appends pf to the app-domain exit list, doubling the list when it is full. 0 means success.
	internal unsafe static int _atexit_m_appdomain(delegate*<void> pf)
	{
		bool locked = Module1.TryEnterLock();
		try
		{
			if (Module1.__onexitbegin_app_domain == null)
			{
				return -1;
			}
			void** begin = (void**)Module1._decode_pointer(Module1.__onexitbegin_app_domain);
			void** end = (void**)Module1._decode_pointer(Module1.__onexitend_app_domain);
			uint count = (uint)(end - begin);
			if (count == Module1.__exit_list_size_app_domain)
			{
				Module1.__exit_list_size_app_domain *= 2;
				begin = (void**)Marshal.ReAllocHGlobal((IntPtr)begin, (IntPtr)(Module1.__exit_list_size_app_domain * sizeof(void*))).ToPointer();
				end = begin + count;
				Module1.__onexitbegin_app_domain = (void**)Module1._encode_pointer(begin);
			}
			*end = Module1._encode_pointer((void*)pf);
			Module1.__onexitend_app_domain = (void**)Module1._encode_pointer(end + 1);
			return 0;
		}
		finally
		{
			if (locked)
			{
				Module1.ExitLock();
			}
		}
	}

	// The lock object is kept through a GCHandle whose value lockHandle holds.
	internal unsafe static void AllocLockHandle(object value)
	{
		Module1.lockHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
	}

	internal static object GetLockObject()
	{
		ValueType handle = Module1.GetLockHandle();
		return handle == null ? null : ((GCHandle)handle).Target;
	}

	internal unsafe static void FreeLockHandle()
	{
		ValueType handle = Module1.GetLockHandle();
		if (handle != null)
		{
			((GCHandle)handle).Free();
			Module1.lockHandle = null;
		}
	}

	// The facet node's destructor: it deletes the facet that the node holds.
	internal unsafe static void DestroyFacNode(std._Fac_node* node)
	{
		Module1.delete(*(std.locale.facet**)((byte*)node + sizeof(void*)));
	}

	// The module's start, as the C++ module constructor does it: the load message slot lives for
	// the initialization only.
	[ModuleInitializer]
	internal unsafe static void ConstructModule()
	{
		CrtImplementationDetails.LanguageSupport languageSupport;
		Module1.ConstructLanguageSupport(&languageSupport);
		try
		{
			Module1.Initialize(&languageSupport);
		}
		finally
		{
			Module1.DestroyLanguageSupport(&languageSupport);
		}
	}
}

namespace CrtImplementationDetails
{
	// The module failed to load: the message of the stage that failed and its cause. When cleaning
	// up failed too, that failure is the nested exception.
	internal class ModuleLoadException : Exception
	{
		public ModuleLoadException(string message, Exception innerException) : base(message, innerException)
		{
		}

		public ModuleLoadException(string message, Exception innerException, Exception nestedException) : base(message, innerException)
		{
			NestedException = nestedException;
		}

		public Exception NestedException { get; private set; }
	}
}

namespace System.Runtime.CompilerServices
{
	// net48 lacks this attribute; the compiler only needs its name to emit the module initializer.
	[AttributeUsage(AttributeTargets.Method, Inherited = false)]
	internal sealed class ModuleInitializerAttribute : Attribute
	{
	}
}
