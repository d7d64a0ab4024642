/*
 * Connects a native host to a managed WPF user interface. It keeps the module's own start-up and
 * shutdown state, declares the native runtime and Win32 entry points it calls, and exposes flat
 * functions that native code calls with a pointer to its own object. Managed objects are tied to
 * native objects through GCHandle slots, stored as 32-bit integers at fixed offsets inside the
 * native structures, so a slot's Alloc call has to come before its Set, Get or Access calls, and
 * Free ends its use. Initialize counts the domain and runs InitializeCore; on failure it unwinds
 * through Cleanup, and both Cleanup and DomainUnload decrement the same counter and call
 * FinalShutdown when it reaches zero. Most host notifications become PropertyChanged events on the
 * global objects that ConstructBuzzGUI creates.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Windows.Input;
using System.Windows.Interop;

internal partial class Module1
{
	/// <summary>
	/// Set to 1 by DomainUnload through Interlocked.Exchange, so the shutdown work runs at most
	/// once even though the handler is attached to two events. ResetUnloading puts it back to 0.
	/// FixedAddressValueType keeps this static at one address for the life of the domain, so native
	/// code can hold a pointer to it; the same holds for every field below.
	/// </summary>
	[FixedAddressValueType]
	internal static int isUnloading;

	/// <summary>
	/// Progress state for the native stage; ResetNativeInitState writes the type's default value
	/// back.
	/// </summary>
	[FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State nativeInitState;

	/// <summary>
	/// Cleared by ResetModuleInitialized.
	/// </summary>
	[FixedAddressValueType]
	internal static bool isModuleInitialized;

	/// <summary>
	/// Progress state cleared by ResetVtableInitState.
	/// </summary>
	[FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State vtableInitState;

	/// <summary>
	/// DomainUnload does nothing while this is 0; ResetUnloadHandlerActive sets it back to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int isUnloadHandlerActive;

	/// <summary>
	/// Progress state cleared by ResetAttributeInitState.
	/// </summary>
	[FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State attributeInitState;

	/// <summary>
	/// Progress state cleared by ResetAppDomainInitState.
	/// </summary>
	[FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State appDomainInitState;

	/// <summary>
	/// Capacity of the per-domain exit list, counted in entries rather than bytes.
	/// _initatexit_app_domain sets it to 32 to match the buffer it allocates.
	/// </summary>
	[FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;

	/// <summary>
	/// Start of the per-domain exit list buffer, stored in the form returned by _encode_pointer
	/// rather than as a plain address.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe void** __onexitbegin_app_domain;

	/// <summary>
	/// End of the used part of the list. It starts equal to the begin pointer, which marks the list
	/// as empty.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe void** __onexitend_app_domain;

	/// <summary>
	/// Raw GCHandle value for the lock object, or null when no lock exists. GetLockHandle turns it
	/// back into a GCHandle.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe void* lockHandle;

	/// <summary>
	/// Number of outstanding lock references. AddLockReference raises it, and ReleaseLockReference
	/// and ReleaseLock lower it; the lock handle is freed when a decrement reaches 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int lockRefCount;

	/// <summary>
	/// There is no DllImport here, and the Unmanaged flag marks the body as native code inside this
	/// module rather than an export of another library. The other declarations with this attribute
	/// pattern work the same way.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* _getFiberPtrId();

	/// <summary>
	/// Imported from the C runtime with the Cdecl convention. SetLastError = true, used on every
	/// import here, makes the marshaler capture the Win32 error code right after the call.
	/// </summary>
	[DllImport("msvcr90", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _amsg_exit(int p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void __security_init_cookie();

	/// <summary>
	/// The standard kernel32 Sleep, which suspends the calling thread for p0 milliseconds.
	/// </summary>
	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void Sleep(uint p0);

	/// <summary>
	/// Never returns normally. It wraps the message and cause in a ModuleLoadException, and the
	/// overloads below use the same exception type.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	public static void ThrowModuleLoadException(string message, Exception innerException)
	{
		throw new CrtImplementationDetails.ModuleLoadException(message, innerException);
	}

	[SuppressUnmanagedCodeSecurity]
	public static void ThrowModuleLoadException(string message)
	{
		throw new CrtImplementationDetails.ModuleLoadException(message, null);
	}

	/// <summary>
	/// Uses the same fixed text that Initialize stores as its default failure message.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	public static void ThrowModuleLoadFailure()
	{
		throw new CrtImplementationDetails.ModuleLoadException("The C++ module failed to load.\n", null);
	}

	/// <summary>
	/// The thrown exception takes its message from innerException, so innerException must not be
	/// null or the .Message access fails before anything is thrown.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	public static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
	{
		throw new CrtImplementationDetails.ModuleLoadException(innerException.Message, innerException, nestedException);
	}

	/// <summary>
	/// The handler is attached to both DomainUnload and ProcessExit, so it can be raised twice;
	/// DomainUnload uses isUnloading to act only on the first call.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	public static void RegisterModuleUninitializer(EventHandler handler)
	{
		// The handler runs when this domain unloads or the process exits, whichever comes first.
		AppDomain.CurrentDomain.DomainUnload += handler;
		AppDomain.CurrentDomain.ProcessExit += handler;
	}

	/// <summary>
	/// UninitializeDefaultDomain calls this only when startedNativeRuntime is set.
	/// </summary>
	[DllImport("msvcr90", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _cexit();

	/// <summary>
	/// The _initatexit functions pass buffer addresses through this before storing them;
	/// _decode_pointer is its counterpart.
	/// </summary>
	[DllImport("msvcr90", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* _encode_pointer(void* p0);

	[DllImport("msvcr90", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* _decode_pointer(void* p0);

	[DllImport("msvcr90", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* _encoded_null();

	[DllImport("msvcr90", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void terminate();

	/// <summary>
	/// ThisCall passes p0 as the object the native member function works on. The other ThisCall
	/// imports here follow the same rule.
	/// </summary>
	[DllImport("msvcp90", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe std.locale.facet* ConstructFacet(std.locale.facet* p0);

	[DllImport("msvcp90", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe std.basic_string* CopyConstructString(std.basic_string* p0, std.basic_string* p1);

	[DllImport("msvcp90", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void DestroyString(std.basic_string* p0);

	[DllImport("msvcp90", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe sbyte* GetStringChars(std.basic_string* p0);

	/// <summary>
	/// The @ lets the C# keyword new be used as the name. RegisterFacet allocates list nodes with
	/// it, and delete releases them.
	/// </summary>
	[DllImport("msvcr90", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* @new(uint p0);

	[DllImport("msvcr90", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void delete(void* p0);

	[DllImport("msvcr90", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void DeleteArray(void* p0);

	/// <summary>
	/// _Fac_tidy_m pairs this with ExitLockit using the same lock number, 0.
	/// </summary>
	[DllImport("msvcp90", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void EnterLockit(int p0);

	[DllImport("msvcp90", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void ExitLockit(int p0);

	[DllImport("msvcr90", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe std.exception* CopyException(std.exception* p0, std.exception* p1);

	[DllImport("msvcr90", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void DestroyException(std.exception* p0);

	[DllImport("msvcr90", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void abort();

	[DllImport("msvcr90", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe HINSTANCE__* IsolationAwarePrivatezltRgzbQhYRuNaQYRn(sbyte* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe HINSTANCE__* IsolationAwarePrivatezltRgzbQhYRuNaQYRJ(char* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe ushort IsolationAwareRegisterClassA(tagWNDCLASSA* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe HWND__* IsolationAwareCreateWindowExA(uint p0, sbyte* p1, sbyte* p2, uint p3, int p4, int p5, int p6, int p7, HWND__* p8, HMENU__* p9, HINSTANCE__* p10, void* p11);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe sstr* CopyConstructSstr(sstr* p0, sstr* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe sstr* ConstructSstrFromString(sstr* p0, std.basic_string* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void DestroySstr(sstr* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe sbyte* GetSstrChars(sstr* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void DestroyMacInterface(CGUIMacInterface* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* DeleteMacInterface(CGUIMacInterface* p0, uint p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void DestroySongInterface(CGUISongInterface* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* DeleteSongInterface(CGUISongInterface* p0, uint p1);

	[DllImport("msvcp90", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe std.basic_string* ConstructString(std.basic_string* p0);

	[DllImport("msvcp90", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe std.basic_string* ConstructStringFromChars(std.basic_string* p0, sbyte* p1);

	[DllImport("msvcp90", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe sbyte* AllocateStringBuffer(std.basic_string* p0, std.basic_string._Size_type_nosscl p1);

	[DllImport("msvcp90", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe uint GetStringLength(std.basic_string* p0);

	[DllImport("msvcp90", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void SetStringSize(std.basic_string* p0, uint p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe std.dw* ConstructDw(std.dw* p0, sbyte* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void DestroyDw(std.dw* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe sbyte* GetDwChars(std.dw* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe sbyte* GetDwCharsConst(std.dw* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe std.basic_string._Size_type_nosscl* ConstructSizeType(std.basic_string._Size_type_nosscl* p0, uint p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe SstrList* CopySstrList(SstrList* p0, SstrList* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int GetSstrListCount(SstrList* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe sstr* GetSstrListItem(SstrList* p0, int p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe MacInterfaceList* CopyMacInterfaceList(MacInterfaceList* p0, MacInterfaceList* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int GetMacInterfaceListCount(MacInterfaceList* p0);

	/// <summary>
	/// Returns the address of the list slot rather than the interface pointer stored in it, so the
	/// caller dereferences once more.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe CBuzzMacInterface** GetMacInterfaceListItem(MacInterfaceList* p0, int p1);

	[DllImport("msvcp90", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe std.ec* CopyEc(std.ec* p0, std.ec* p1);

	[DllImport("msvcr90", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int _purecall();

	[DllImport("msvcr90", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe sbyte* GetExceptionWhat(std.exception* p0);

	/// <summary>
	/// Used by SetParameterWindowPlacement; it returns nonzero on success.
	/// </summary>
	[DllImport("user32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int SetWindowPlacement(HWND__* p0, tagWINDOWPLACEMENT* p1);

	/// <summary>
	/// Win32 expects the length member of the structure to be set before this call. It returns 0 on
	/// failure.
	/// </summary>
	[DllImport("user32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int GetWindowPlacement(HWND__* p0, tagWINDOWPLACEMENT* p1);

	[DllImport("user32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int BringWindowToTop(HWND__* p0);

	/// <summary>
	/// The message parameters are declared as 32-bit values, like the 32-bit handle slots used
	/// throughout this class.
	/// </summary>
	[DllImport("user32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int DefWindowProcA(HWND__* p0, uint p1, uint p2, int p3);

	[DllImport("user32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int GetWindowLongA(HWND__* p0, int p1);

	[DllImport("user32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int SetWindowLongA(HWND__* p0, int p1, int p2);

	[DllImport("msvcr90", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern double ceil(double p0);

	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int WideCharToMultiByte(uint p0, uint p1, char* p2, int p3, sbyte* p4, int p5, sbyte* p6, int* p7);

	[DllImport("msvcr90", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* AllocateMemory(uint p0);

	[DllImport("msvcr90", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

	[DllImport("msvcr90", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int __CxxQueryExceptionSize();

	[DllImport("msvcr90", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int __CxxDetectRethrow(void* p0);

	[DllImport("msvcr90", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

	[DllImport("msvcr90", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

	[DllImport("msvcr90", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* memcpy(void* p0, void* p1, uint p2);

	[DllImport("user32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe HWND__* CreateWindowExA(uint p0, sbyte* p1, sbyte* p2, uint p3, int p4, int p5, int p6, int p7, HWND__* p8, HMENU__* p9, HINSTANCE__* p10, void* p11);

	[DllImport("user32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe ushort RegisterClassA(tagWNDCLASSA* p0);

	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void OutputDebugStringA(sbyte* p0);

	/// <summary>
	/// p2 is the buffer size in characters, not bytes.
	/// </summary>
	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe uint GetModuleFileNameW(HINSTANCE__* p0, char* p1, uint p2);

	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe uint GetFileAttributesW(char* p0);

	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern uint GetVersion();

	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void SetLastError(uint p0);

	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern uint GetLastError();

	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe HINSTANCE__* GetModuleHandleW(char* p0);

	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe HINSTANCE__* LoadLibraryW(char* p0);

	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe HINSTANCE__* GetModuleHandleA(sbyte* p0);

	/// <summary>
	/// uint.MaxValue means no loader reason is recorded; any other value counts as being inside the
	/// loader callback.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInDllMain()
	{
		return Module1.__native_dllmain_reason != uint.MaxValue;
	}

	/// <summary>
	/// 1 is DLL_PROCESS_ATTACH.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInProcessAttach()
	{
		return Module1.__native_dllmain_reason == 1u;
	}

	/// <summary>
	/// 0 is DLL_PROCESS_DETACH.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInProcessDetach()
	{
		return Module1.__native_dllmain_reason == 0u;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInVcclrit()
	{
		return Module1.__native_vcclrit_reason != uint.MaxValue;
	}

	/// <summary>
	/// Returns false only inside a process attach or detach callback with no vcclrit reason
	/// recorded. For example, reason 1 with the vcclrit reason at uint.MaxValue fails the first two
	/// tests and gives false, while reason 2 (thread attach) gives true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsSafeForManagedCode()
	{
		if (Module1.__native_dllmain_reason == uint.MaxValue)
		{
			return true;
		}
		if (Module1.__native_vcclrit_reason != uint.MaxValue)
		{
			return true;
		}
		return Module1.__native_dllmain_reason != 1u && Module1.__native_dllmain_reason != 0u;
	}

	/// <summary>
	/// Reads nothing from cookie and changes no state; the KeepAlive call only boxes a constant.
	/// Its one effect is the result 0.
	/// </summary>
	internal unsafe static int NoOpCallback(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	/// <summary>
	/// True if the per-process stage exists and hasn't run, or if the native stage exists, hasn't
	/// run, and native start-up is still uninitialized. For example, with both stages done it gives
	/// false even if the startup state was reset.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInitializationNeeded()
	{
		return Module1.HasPerProcessStage() && !Module1.isPerProcessInitialized || (Module1.HasNativeStage() && !Module1.isNativeInitialized && Module1.__native_startup_state == __enative_startup_state.__uninitialized);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInitialized()
	{
		return Module1.isInitialized;
	}

	/// <summary>
	/// This and the Reset methods below each write one field back to its zero or default value and
	/// touch nothing else.
	/// </summary>
	internal static void ResetUnloadHandlerActive()
	{
		Module1.isUnloadHandlerActive = 0;
	}

	internal static void ResetUnloading()
	{
		Module1.isUnloading = 0;
	}

	internal static void ResetModuleInitialized()
	{
		Module1.isModuleInitialized = false;
	}

	internal static void ResetAttributeInitState()
	{
		Module1.attributeInitState = default(CrtImplementationDetails.Progress.State);
	}

	internal static void ResetVtableInitState()
	{
		Module1.vtableInitState = default(CrtImplementationDetails.Progress.State);
	}

	internal static void ResetAppDomainInitState()
	{
		Module1.appDomainInitState = default(CrtImplementationDetails.Progress.State);
	}

	internal static void ResetNativeInitState()
	{
		Module1.nativeInitState = default(CrtImplementationDetails.Progress.State);
	}

	/// <summary>
	/// The message is stored before InitializeDefaultDomain runs. If that call throws, a caller
	/// that reads the handle with GetMessage reports this stage's text.
	/// </summary>
	internal unsafe static void InitializeDefaultAppDomain(CrtImplementationDetails.LanguageSupport* languageSupport)
	{
		Module1.SetMessage((MessageHandle*)languageSupport, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		Module1.InitializeDefaultDomain();
	}

	/// <summary>
	/// The message is set before the handlers are attached, so a failure here reports the
	/// unload-registration stage.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void InitializeUninitializer(CrtImplementationDetails.LanguageSupport* languageSupport)
	{
		Module1.SetMessage((MessageHandle*)languageSupport, "The C++ module failed to load during registration for the unload events.\n");
		Module1.RegisterModuleUninitializer(new EventHandler(Module1.DomainUnload));
	}

	internal static void UninitializeAppDomain()
	{
		Module1._app_exit_callback();
	}

	/// <summary>
	/// Runs the exit callbacks first, then clears the per-process flag. The C runtime is shut down
	/// only if this module started it, and in that case the native startup state is reset so a
	/// later start can run again. The cookie is not read, and the result is always 0.
	/// </summary>
	internal unsafe static int UninitializeDefaultDomain(void* cookie)
	{
		Module1._exit_callback();
		Module1.isPerProcessInitialized = false;
		if (Module1.startedNativeRuntime)
		{
			Module1._cexit();
			Module1.__native_startup_state = __enative_startup_state.__uninitialized;
			Module1.startedNativeRuntime = false;
		}
		Module1.isNativeInitialized = false;
		return 0;
	}

	/// <summary>
	/// For example, with two initialized domains the first unload takes the counter from 2 to 1 and
	/// runs only that domain's exit callbacks; the second takes it to 0 and also runs
	/// FinalShutdown. isLast is computed before the callbacks run.
	/// </summary>
	[PrePrepareMethod]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static void DomainUnload(object source, EventArgs arguments)
	{
		if (Module1.isUnloadHandlerActive != 0 && Interlocked.Exchange(ref Module1.isUnloading, 1) == 0)
		{
			bool isLast = Interlocked.Decrement(ref Module1.initializedDomainCount) == 0;
			Module1._app_exit_callback();
			if (isLast)
			{
				Module1.FinalShutdown();
			}
		}
	}

	/// <summary>
	/// Undoes the increment made by Initialize using the same last-domain rule as DomainUnload. An
	/// exception raised while cleaning up is rethrown together with the original load failure, so
	/// neither one is lost.
	/// </summary>
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void Cleanup(CrtImplementationDetails.LanguageSupport* languageSupport, Exception innerException)
	{
		try
		{
			bool isLast = Interlocked.Decrement(ref Module1.initializedDomainCount) == 0;
			Module1.UninitializeAppDomain();
			if (isLast)
			{
				Module1.FinalShutdown();
			}
		}
		catch (Exception ex)
		{
			Module1.ThrowNestedModuleLoadException(innerException, ex);
		}
	}

	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void Initialize(CrtImplementationDetails.LanguageSupport* languageSupport)
	{
		// This records whether the counter was incremented, so a failure is only cleaned up
		// when there is something to undo.
		bool incremented = false;
		// PrepareConstrainedRegions marks the following try as a constrained execution region.
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			Module1.SetMessage((MessageHandle*)languageSupport, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				// Because the increment and the flag are set inside the finally of an empty try, a
				// thread abort can't fall between them, so incremented always matches the counter.
				Interlocked.Increment(ref Module1.initializedDomainCount);
				incremented = true;
			}
			Module1.InitializeCore(languageSupport);
		}
		catch (Exception ex)
		{
			if (incremented)
			{
				Module1.Cleanup(languageSupport, ex);
			}
			// The message comes from the last SetMessage call before the failure, which names the
			// stage that failed. The cause is attached as the inner exception.
			Module1.ThrowModuleLoadException(Module1.GetMessage((MessageHandle*)languageSupport), ex);
		}
	}

	/// <summary>
	/// The start of the LanguageSupport structure is treated as a message handle slot, so its first
	/// four bytes receive the handle.
	/// </summary>
	internal unsafe static CrtImplementationDetails.LanguageSupport* ConstructLanguageSupport(CrtImplementationDetails.LanguageSupport* languageSupport)
	{
		Module1.AllocHandle((MessageHandle*)languageSupport);
		return languageSupport;
	}

	internal unsafe static void DestroyLanguageSupport(CrtImplementationDetails.LanguageSupport* languageSupport)
	{
		Module1.FreeHandle((MessageHandle*)languageSupport);
	}

	/// <summary>
	/// Allocates a normal handle with no target and writes its value into the first four bytes of
	/// the slot. ToInt32 throws OverflowException if the value doesn't fit in 32 bits.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static MessageHandle* AllocHandle(MessageHandle* handle)
	{
		IntPtr value = (IntPtr)GCHandle.Alloc(null);
		*(int*)handle = value.ToInt32();
		return handle;
	}

	/// <summary>
	/// The slot is zeroed after the handle is freed. Converting that 0 back into a GCHandle, as
	/// SetMessage and GetMessage do, throws InvalidOperationException.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void FreeHandle(MessageHandle* handle)
	{
		IntPtr value = new IntPtr(*(int*)handle);
		GCHandle gchandle = (GCHandle)value;
		gchandle.Free();
		*(int*)handle = 0;
	}

	/// <summary>
	/// Replaces the target of the existing handle; no new handle is allocated.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static MessageHandle* SetMessage(MessageHandle* handle, string message)
	{
		IntPtr value = new IntPtr(*(int*)handle);
		GCHandle gchandle = (GCHandle)value;
		gchandle.Target = message;
		return handle;
	}

	/// <summary>
	/// Returns null if no message was ever set after AllocHandle.
	/// </summary>
	internal unsafe static string GetMessage(MessageHandle* handle)
	{
		IntPtr value = new IntPtr(*(int*)handle);
		GCHandle gchandle = (GCHandle)value;
		return (string)gchandle.Target;
	}

	/// <summary>
	/// The GCHandle comes back boxed as a ValueType, or as null when no lock handle is stored.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static ValueType GetLockHandle()
	{
		if (Module1.lockHandle != null)
		{
			IntPtr value = new IntPtr(Module1.lockHandle);
			return GCHandle.FromIntPtr(value);
		}
		return null;
	}

	/// <summary>
	/// lockHandle is cleared before AllocLockHandle runs with the new object.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void SetLockObject(object value)
	{
		Module1.lockHandle = null;
		Module1.AllocLockHandle(value);
	}

	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsLockCreated()
	{
		return Module1.GetLockObject() != null;
	}

	/// <summary>
	/// The first call creates the lock object and sets the count to 0, so the increment leaves it
	/// at 1; a second call raises it to 2.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void AddLockReference()
	{
		if (!Module1.IsLockCreated())
		{
			object value = new object();
			Module1.lockHandle = null;
			Module1.AllocLockHandle(value);
			Module1.lockRefCount = 0;
		}
		Module1.lockRefCount++;
	}

	/// <summary>
	/// For example, a count of 2 drops to 1 and the lock stays; a count of 1 drops to 0 and the
	/// handle is freed.
	/// </summary>
	[DebuggerStepThrough]
	internal static void ReleaseLockReference()
	{
		Module1.lockRefCount--;
		if (Module1.lockRefCount == 0)
		{
			Module1.FreeLockHandle();
		}
	}

	/// <summary>
	/// If no lock exists, GetLockObject yields null and Monitor.Enter throws ArgumentNullException;
	/// TryEnterLock checks for this case first.
	/// </summary>
	[DebuggerStepThrough]
	internal static void EnterLock()
	{
		Monitor.Enter(Module1.GetLockObject());
	}

	[DebuggerStepThrough]
	internal static void ExitLock()
	{
		Monitor.Exit(Module1.GetLockObject());
	}

	/// <summary>
	/// The attempt only depends on whether the lock exists. Monitor.Enter still blocks while
	/// another thread holds the lock.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryEnterLock()
	{
		bool result = false;
		if (Module1.IsLockCreated())
		{
			Monitor.Enter(Module1.GetLockObject());
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Must pair with a successful enter on the same thread, otherwise Monitor.Exit throws
	/// SynchronizationLockException.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryExitLock()
	{
		bool result = false;
		if (Module1.IsLockCreated())
		{
			Monitor.Exit(Module1.GetLockObject());
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Adds a reference first and then reports whether a lock object can now be reached.
	/// _initatexit_m and _initatexit_app_domain call this before building their exit lists.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool EnsureLock()
	{
		Module1.AddLockReference();
		return Module1.IsLockCreated();
	}

	/// <summary>
	/// Same decrement-and-free rule as ReleaseLockReference.
	/// </summary>
	[DebuggerStepThrough]
	internal static void ReleaseLock()
	{
		Module1.lockRefCount--;
		if (Module1.lockRefCount == 0)
		{
			Module1.FreeLockHandle();
		}
	}

	[DebuggerStepThrough]
	internal unsafe static int _initatexit_m()
	{
		int result = 0;
		// The buffer holds 32 function pointers, which is why the list size is 32. The begin and
		// end pointers are the same, so the list starts empty.
		if (Module1.EnsureLock())
		{
			// On a 32-bit process this is 32 × 4 = 128 bytes. AllocHGlobal throws
			// OutOfMemoryException instead of returning zero, so the pointers are left unchanged
			// on failure.
			IntPtr intPtr = Marshal.AllocHGlobal(32 * sizeof(void*));
			// The encoded value is stored, and the end pointer copies that same encoded value
			// rather than a plain address.
			Module1.__onexitbegin_m = (void**)Module1._encode_pointer(intPtr.ToPointer());
			Module1.__onexitend_m = Module1.__onexitbegin_m;
			Module1.__exit_list_size_m = 32u;
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Unlike _initatexit_m, this returns 1 whether or not the lock exists; the list pointers and
	/// size are set only when it does.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain()
	{
		if (Module1.EnsureLock())
		{
			IntPtr intPtr = Marshal.AllocHGlobal(32 * sizeof(void*));
			Module1.__onexitbegin_app_domain = (void**)Module1._encode_pointer(intPtr.ToPointer());
			Module1.__onexitend_app_domain = Module1.__onexitbegin_app_domain;
			Module1.__exit_list_size_app_domain = 32u;
		}
		return 1;
	}

	/// <summary>
	/// Returns target unchanged; nothing is read from source.
	/// </summary>
	[SpecialName]
	internal unsafe static std._Container_base_aux* AssignContainerBaseAux(std._Container_base_aux* target, std._Container_base_aux* source)
	{
		return target;
	}

	/// <summary>
	/// Reads the string member at byte offset 12 inside the error object and returns its character
	/// buffer; RuntimeErrorWhat uses the same offset.
	/// </summary>
	internal unsafe static sbyte* LogicErrorWhat(std.logic_error* error)
	{
		return Module1.GetStringChars((std.basic_string*)((byte*)error + 12));
	}

	internal unsafe static sbyte* RuntimeErrorWhat(std.runtime_error* error)
	{
		return Module1.GetStringChars((std.basic_string*)((byte*)error + 12));
	}

	/// <summary>
	/// A nonzero result from registering the callback ends the process through abort.
	/// </summary>
	internal unsafe static void _AtModuleExit_m(delegate*<void> pf)
	{
		if (Module1._atexit_m_appdomain(pf) != 0)
		{
			Module1.abort();
		}
	}

	/// <summary>
	/// Node layout: the next pointer sits at offset 0 and the facet pointer directly after it, one
	/// pointer size in.
	/// </summary>
	internal unsafe static std._Fac_node* ConstructFacNode(std._Fac_node* node, std._Fac_node* _Nextarg, std.locale.facet* _Facptrarg)
	{
		*(std._Fac_node**)node = _Nextarg;
		*(std.locale.facet**)((byte*)node + sizeof(void*)) = _Facptrarg;
		return node;
	}

	internal unsafe static void _Fac_tidy_m()
	{
		int lockNumber = 0;
		bool locked = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				// The lock is entered inside the finally block and locked is set there, so the
				// outer finally releases the lock only if it was actually taken.
				Module1.EnterLockit(lockNumber);
				locked = true;
			}
			// The head advances before the node is deleted, so the list never points at freed
			// memory. Flag 1 makes DeleteFacNode release the node's memory as well.
			while (Module1._Fac_head != null)
			{
				std._Fac_node* ptr = Module1._Fac_head;
				Module1._Fac_head = *(std._Fac_node**)ptr;
				Module1.DeleteFacNode(ptr, 1u);
			}
		}
		finally
		{
			if (locked)
			{
				Module1.ExitLockit(lockNumber);
			}
		}
	}

	/// <summary>
	/// Bit 1 of flags decides whether the memory is released after the node is destroyed. The
	/// returned pointer is the same address, even when it has been freed.
	/// </summary>
	internal unsafe static void* DeleteFacNode(std._Fac_node* node, uint flags)
	{
		Module1.DestroyFacNode(node);
		if ((flags & 1u) != 0u)
		{
			Module1.delete(node);
		}
		return node;
	}

	internal unsafe static void RegisterFacet(std.locale.facet* facet)
	{
		// The cleanup callback is registered only when the list is empty, once for each change
		// from empty to non-empty.
		if (Module1._Fac_head == null)
		{
			Module1._AtModuleExit_m(&Module1._Fac_tidy_m);
		}
		// The node holds one next pointer plus one facet pointer. A null allocation leaves the
		// list head set to null.
		std._Fac_node* ptr = (std._Fac_node*)Module1.@new((uint)(2 * sizeof(void*)));
		bool initialized = false;
		std._Fac_node* head;
		try
		{
			if (ptr == null)
			{
				head = null;
				initialized = true;
			}
			else
			{
				*(std._Fac_node**)ptr = Module1._Fac_head;
				*(std.locale.facet**)((byte*)ptr + sizeof(void*)) = facet;
				head = ptr;
				initialized = true;
			}
		}
		finally
		{
			// If neither branch finished, the block is released here; both normal paths set
			// initialized, so this only runs when an exception interrupts them.
			if (!initialized)
			{
				Module1.delete(ptr);
			}
		}
		Module1._Fac_head = head;
	}

	/// <summary>
	/// Returns target as is; nothing is read from source.
	/// </summary>
	[SpecialName]
	internal unsafe static std.bg* AssignBg(std.bg* target, std.bg* source)
	{
		return target;
	}

	/// <summary>
	/// Resolves the module that contains ThisModule, which is the module this code belongs to.
	/// </summary>
	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// The incoming value is a method token in pointer form, not a callable address. It is cast to
	/// int, resolved within this module, and replaced by the method's real entry point.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
	{
		ModuleHandle moduleHandle = Module1.GetThisModuleHandle();
		RuntimeMethodHandle methodHandle = moduleHandle.ResolveMethodHandle((int)(void*)methodToken);
		IntPtr functionPointer = methodHandle.GetFunctionPointer();
		return (delegate*<void*>)functionPointer.ToPointer();
	}

	/// <summary>
	/// The first four bytes of the GUI object serve as its GuiHandle slot, which is filled with an
	/// empty handle here.
	/// </summary>
	internal unsafe static BuzzGUI.GUI* ConstructGui(BuzzGUI.GUI* gui)
	{
		Module1.AllocGuiHandle((GuiHandle*)gui);
		return gui;
	}

	internal unsafe static void DestroyGui(BuzzGUI.GUI* gui)
	{
		Module1.FreeGuiHandle((GuiHandle*)gui);
	}

	internal unsafe static BuzzGUI.GUI* CreateManagedGui(BuzzGUI.GUI* gui, HWND__* parent, float* mingain)
	{
		// The meter view ships inside the module. It is hosted as a child of the host's window and
		// sized by its content; the timer reads the gain that the host shares through mingain.
		Module1.ConstructGui(gui);
		System.Windows.Controls.UserControl uc;
		// If the resource is not found, the stream is null and XamlReader.Load throws
		// ArgumentNullException; the GuiHandle allocated above stays in the slot.
		using (System.IO.Stream stream = typeof(BuzzGUI.ManagedGUI).Assembly.GetManifestResourceStream("MeterView.xaml"))
		{
			uc = (System.Windows.Controls.UserControl)System.Windows.Markup.XamlReader.Load(stream);
		}
		BuzzGUI.ManagedGUI managedGui = new BuzzGUI.ManagedGUI(uc);
		HwndSourceParameters parameters = new HwndSourceParameters("ManagedGUI");
		parameters.ParentWindow = (IntPtr)parent;
		parameters.WindowStyle = 0x50000000; // WS_CHILD | WS_VISIBLE
		// The HwndSource is created before the size mode and root visual are set, so its window
		// exists under the parent before content is attached.
		managedGui.HS = new HwndSource(parameters);
		managedGui.HS.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
		managedGui.HS.RootVisual = uc;
		// Stores the pointer, not the value, so later writes by the host to that float are visible
		// to the timer.
		managedGui.mingain = mingain;
		managedGui.StartTimer();
		// Set last, so the handle only receives a target once the view is fully built and its
		// timer is running.
		Module1.SetManagedGui((GuiHandle*)gui, managedGui);
		return gui;
	}

	/// <summary>
	/// The timer is stopped before the handle is freed, because after FreeGuiHandle the slot is 0
	/// and the ManagedGUI can no longer be reached through it.
	/// </summary>
	internal unsafe static void DestroyManagedGui(BuzzGUI.GUI* gui)
	{
		Module1.AccessManagedGui((GuiHandle*)gui).StopTimer();
		Module1.DestroyGui(gui);
	}

	/// <summary>
	/// The parameter window handle sits at byte offset 12 of the native object and the machine
	/// handle at offset 8. There is no null check here, so CreateParameterWindow must have run
	/// first or Show is called on null.
	/// </summary>
	internal unsafe static void ShowParameterWindow(BuzzGUI.CGUIMac* mac, [MarshalAs(UnmanagedType.U1)] bool show)
	{
		Module1.AccessParamWnd((ParamWndHandle*)((nint)mac + 12)).Show(show);
	}

	/// <summary>
	/// WindowInteropHelper.Handle is zero if the WPF window has not created its native window yet,
	/// and then GetWindowPlacement fails and leaves wp unfilled.
	/// </summary>
	internal unsafe static void GetParameterWindowPlacement(BuzzGUI.CGUIMac* mac, tagWINDOWPLACEMENT* wp)
	{
		WindowInteropHelper windowInteropHelper = new WindowInteropHelper(Module1.AccessParamWnd((ParamWndHandle*)((nint)mac + 12)).WPFWindow);
		IntPtr handle = windowInteropHelper.Handle;
		HWND__* p = (HWND__*)handle.ToPointer();
		Module1.GetWindowPlacement(p, wp);
	}

	internal unsafe static void SetParameterWindowPlacement(BuzzGUI.CGUIMac* mac, tagWINDOWPLACEMENT* wp)
	{
		// The window is shown first so that a native handle exists before the placement is
		// applied.
		Module1.AccessParamWnd((ParamWndHandle*)((nint)mac + 12)).WPFWindow.Show();
		WindowInteropHelper windowInteropHelper = new WindowInteropHelper(Module1.AccessParamWnd((ParamWndHandle*)((nint)mac + 12)).WPFWindow);
		IntPtr handle = windowInteropHelper.Handle;
		HWND__* p = (HWND__*)handle.ToPointer();
		Module1.SetWindowPlacement(p, wp);
	}

	/// <summary>
	/// Accepts the call and does nothing.
	/// </summary>
	internal unsafe static void IgnoreNotification(BuzzGUI.CGUIMac* mac)
	{
	}

	internal unsafe static void UpdateParameterValues(BuzzGUI.CGUIMac* mac)
	{
		// Returns early when no parameter window exists or it is hidden, so hidden windows are not
		// refreshed.
		if (Module1.GetParamWnd((ParamWndHandle*)((nint)mac + 12)) == null || !Module1.AccessParamWnd((ParamWndHandle*)((nint)mac + 12)).WPFWindow.IsVisible)
		{
			return;
		}
		using (System.Collections.Generic.IEnumerator<BuzzGUI.Interfaces.IParameterGroup> enumerator = Module1.AccessMachine((MachineHandle*)((nint)mac + 8)).ParameterGroups.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				BuzzGUI.Interfaces.IParameterGroup group = enumerator.Current;
				using (System.Collections.Generic.IEnumerator<BuzzGUI.Interfaces.IParameter> enumerator2 = group.Parameters.GetEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						BuzzGUI.Interfaces.IParameter ip = enumerator2.Current;
						// The cast throws InvalidCastException if a group yields a parameter that
						// is not a BuzzGUI.Parameter.
						BuzzGUI.Parameter pp = (BuzzGUI.Parameter)ip;
						if (pp.propertyChanged != null)
						{
							// Raising "Value" makes bound controls read each parameter's current
							// value again.
							pp.propertyChanged(pp, new System.ComponentModel.PropertyChangedEventArgs("Value"));
						}
					}
				}
			}
		}
	}

	internal unsafe static void NotifyTracksAdded(BuzzGUI.CGUIMac* mac)
	{
		// Both track notifications raise the same "TrackCount" change, with the machine object as
		// the sender.
		if (Module1.AccessMachine((MachineHandle*)((nint)mac + 8)).propertyChanged != null)
		{
			Module1.AccessMachine((MachineHandle*)((nint)mac + 8)).propertyChanged(Module1.GetMachine((MachineHandle*)((nint)mac + 8)), new System.ComponentModel.PropertyChangedEventArgs("TrackCount"));
		}
	}

	internal unsafe static void NotifyTracksRemoved(BuzzGUI.CGUIMac* mac)
	{
		if (Module1.AccessMachine((MachineHandle*)((nint)mac + 8)).propertyChanged != null)
		{
			Module1.AccessMachine((MachineHandle*)((nint)mac + 8)).propertyChanged(Module1.GetMachine((MachineHandle*)((nint)mac + 8)), new System.ComponentModel.PropertyChangedEventArgs("TrackCount"));
		}
	}

	internal unsafe static void IgnoreOtherNotification(BuzzGUI.CGUIMac* mac)
	{
	}

	/// <summary>
	/// Raises "Presets" on the machine when anything is subscribed.
	/// </summary>
	internal unsafe static void NotifyPresetsChanged(BuzzGUI.CGUIMac* mac)
	{
		if (Module1.AccessMachine((MachineHandle*)((nint)mac + 8)).propertyChanged != null)
		{
			Module1.AccessMachine((MachineHandle*)((nint)mac + 8)).propertyChanged(Module1.GetMachine((MachineHandle*)((nint)mac + 8)), new System.ComponentModel.PropertyChangedEventArgs("Presets"));
		}
	}

	/// <summary>
	/// Replaces whatever target the slot held without closing it. The slot must already hold an
	/// allocated handle.
	/// </summary>
	internal unsafe static void CreateParameterWindow(BuzzGUI.CGUIMac* mac, HWND__* parent, int x, int y)
	{
		Module1.SetParamWnd((ParamWndHandle*)((nint)mac + 12), new BuzzGUI.ManagedParamWnd(Module1.GetMachine((MachineHandle*)((nint)mac + 8)), parent, x, y));
	}

	/// <summary>
	/// True when the slot's handle has a target.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasParameterWindow(BuzzGUI.CGUIMac* mac)
	{
		bool result;
		if (Module1.GetParamWnd((ParamWndHandle*)((nint)mac + 12)) != null)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Each call builds a new view model for the current machine and replaces the window's
	/// DataContext; nothing happens when no window exists.
	/// </summary>
	internal unsafe static void UpdateParameterWindowMachine(BuzzGUI.CGUIMac* mac)
	{
		if (Module1.GetParamWnd((ParamWndHandle*)((nint)mac + 12)) != null)
		{
			BuzzGUI.ParameterWindow.ParameterWindowVM parameterWindowVM = new BuzzGUI.ParameterWindow.ParameterWindowVM();
			parameterWindowVM.Machine = Module1.GetMachine((MachineHandle*)((nint)mac + 8));
			Module1.AccessParamWnd((ParamWndHandle*)((nint)mac + 12)).WPFWindow.DataContext = parameterWindowVM;
		}
	}

	internal unsafe static void RemoveMachine(BuzzGUI.CGUIMac* pmac)
	{
		BuzzGUI.Global.buzz.song.Remove(pmac);
	}

	/// <summary>
	/// The song argument is not read; the machine is always added to the global song object.
	/// </summary>
	internal unsafe static CGUIMacInterface* AddMachine(BuzzGUI.CGUISong* song, CBuzzMacInterface* pbmi)
	{
		return BuzzGUI.Global.buzz.song.AddMachine(pbmi);
	}

	internal unsafe static void NotifyLoopChanged(BuzzGUI.CGUISong* song)
	{
		// Start is raised before end, so a handler for "LoopStart" may see the old end value.
		BuzzGUI.Global.buzz.song.OnPropertyChanged("LoopStart");
		BuzzGUI.Global.buzz.song.OnPropertyChanged("LoopEnd");
	}

	internal unsafe static BuzzGUI.CBuzzGUI* ConstructBuzzGUI(BuzzGUI.CBuzzGUI* buzzGui)
	{
		// The host calls this once, before any other CBuzzGUI function. UI-thread exceptions go to
		// the error window from here on.
		BuzzGUI.Global.app = new BuzzGUI.App();
		BuzzGUI.Global.buzz = new BuzzGUI.Buzz();
		BuzzGUI.Global.buzz.song = new BuzzGUI.Song();
		// The handler is attached to the dispatcher of the thread that runs this constructor, so
		// only exceptions on that dispatcher reach it.
		System.Windows.Threading.Dispatcher.CurrentDispatcher.UnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(BuzzGUI.ExceptionHandler.Handler);
		return buzzGui;
	}

	internal unsafe static void SetParameterWindowPath(BuzzGUI.CBuzzGUI* buzzGui, sbyte* path)
	{
		// Reads bytes up to the first zero byte and decodes them with the system's default ANSI
		// code page.
		BuzzGUI.Global.ParameterWindowPath = new string(path);
	}

	/// <summary>
	/// This and the following Notify methods only raise a change event on the global object; they
	/// read nothing from the native pointer.
	/// </summary>
	internal unsafe static void NotifyActiveViewChanged(BuzzGUI.CBuzzGUI* buzzGui)
	{
		BuzzGUI.Global.buzz.OnPropertyChanged("ActiveView");
	}

	internal unsafe static void NotifyBpmChanged(BuzzGUI.CBuzzGUI* buzzGui)
	{
		BuzzGUI.Global.buzz.OnPropertyChanged("BPM");
	}

	internal unsafe static void NotifyTpbChanged(BuzzGUI.CBuzzGUI* buzzGui)
	{
		BuzzGUI.Global.buzz.OnPropertyChanged("TPB");
	}

	internal unsafe static void NotifyMasterVolumeChanged(BuzzGUI.CBuzzGUI* buzzGui)
	{
		BuzzGUI.Global.buzz.OnPropertyChanged("MasterVolume");
	}

	internal unsafe static void NotifyPlayingChanged(BuzzGUI.CBuzzGUI* buzzGui)
	{
		BuzzGUI.Global.buzz.OnPropertyChanged("Playing");
	}

	internal unsafe static void NotifyRecordingChanged(BuzzGUI.CBuzzGUI* buzzGui)
	{
		BuzzGUI.Global.buzz.OnPropertyChanged("Recording");
	}

	internal unsafe static void NotifyLoopingChanged(BuzzGUI.CBuzzGUI* buzzGui)
	{
		BuzzGUI.Global.buzz.OnPropertyChanged("Looping");
	}

	internal unsafe static void NotifyAudioDeviceDisabledChanged(BuzzGUI.CBuzzGUI* buzzGui)
	{
		BuzzGUI.Global.buzz.OnPropertyChanged("AudioDeviceDisabled");
	}

	internal unsafe static void SetVUMeterLevel(BuzzGUI.CBuzzGUI* buzzGui, double l, double r)
	{
		// The new pair is stored before the event is raised, so handlers read the new level.
		BuzzGUI.Global.buzz.vuMeterLevel = new BuzzGUI.Interfaces.Tuple<double, double>(l, r);
		BuzzGUI.Global.buzz.OnPropertyChanged("VUMeterLevel");
	}

	internal unsafe static void InvalidateCommands(BuzzGUI.CBuzzGUI* buzzGui)
	{
		// Makes WPF ask every command's CanExecute again.
		CommandManager.InvalidateRequerySuggested();
	}

	internal unsafe static void NotifyThemeChanged(BuzzGUI.CBuzzGUI* buzzGui)
	{
		// The global object is used without a null check here, while the song is checked.
		BuzzGUI.Global.app.ThemeChanged();
		if (BuzzGUI.Global.buzz.song != null)
		{
			BuzzGUI.Global.buzz.song.ThemeChanged();
		}
	}

	internal unsafe static void NotifyPlayPositionChanged(BuzzGUI.CBuzzGUI* buzzGui)
	{
		// Returns without raising anything when the global object or its song has not been set.
		if (BuzzGUI.Global.buzz == null || BuzzGUI.Global.buzz.song == null)
		{
			return;
		}
		BuzzGUI.Global.buzz.song.OnPropertyChanged("PlayPosition");
	}

	/// <summary>
	/// Same pattern as AllocHandle: an empty normal handle stored as four bytes at the slot's
	/// start. The Machine and ParamWnd versions below work the same way.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static GuiHandle* AllocGuiHandle(GuiHandle* handle)
	{
		IntPtr value = (IntPtr)GCHandle.Alloc(null);
		*(int*)handle = value.ToInt32();
		return handle;
	}

	/// <summary>
	/// Zeroes the slot after freeing; later Get, Set or Access calls on it throw
	/// InvalidOperationException.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void FreeGuiHandle(GuiHandle* handle)
	{
		IntPtr value = new IntPtr(*(int*)handle);
		GCHandle gchandle = (GCHandle)value;
		gchandle.Free();
		*(int*)handle = 0;
	}

	/// <summary>
	/// Replaces the existing handle's target; the handle value in the slot stays the same.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static GuiHandle* SetManagedGui(GuiHandle* handle, BuzzGUI.ManagedGUI gui)
	{
		GuiHandle* result;
		IntPtr value = new IntPtr(*(int*)handle);
		GCHandle gchandle = (GCHandle)value;
		gchandle.Target = gui;
		result = handle;
		return result;
	}

	/// <summary>
	/// GetManagedGui and AccessManagedGui do the same lookup. Both return null for an empty target
	/// and throw InvalidCastException if the target is another type.
	/// </summary>
	internal unsafe static BuzzGUI.ManagedGUI GetManagedGui(GuiHandle* handle)
	{
		BuzzGUI.ManagedGUI result;
		IntPtr value = new IntPtr(*(int*)handle);
		GCHandle gchandle = (GCHandle)value;
		result = (BuzzGUI.ManagedGUI)gchandle.Target;
		return result;
	}

	internal unsafe static BuzzGUI.ManagedGUI AccessManagedGui(GuiHandle* handle)
	{
		BuzzGUI.ManagedGUI result;
		IntPtr value = new IntPtr(*(int*)handle);
		GCHandle gchandle = (GCHandle)value;
		result = (BuzzGUI.ManagedGUI)gchandle.Target;
		return result;
	}

	[DebuggerStepThrough]
	internal unsafe static MachineHandle* AllocMachineHandle(MachineHandle* handle)
	{
		IntPtr value = (IntPtr)GCHandle.Alloc(null);
		*(int*)handle = value.ToInt32();
		return handle;
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeMachineHandle(MachineHandle* handle)
	{
		IntPtr value = new IntPtr(*(int*)handle);
		GCHandle gchandle = (GCHandle)value;
		gchandle.Free();
		*(int*)handle = 0;
	}

	/// <summary>
	/// Replaces the target only; the handle value in the slot is unchanged.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static MachineHandle* SetMachine(MachineHandle* handle, BuzzGUI.Machine machine)
	{
		MachineHandle* result;
		IntPtr value = new IntPtr(*(int*)handle);
		GCHandle gchandle = (GCHandle)value;
		gchandle.Target = machine;
		result = handle;
		return result;
	}

	/// <summary>
	/// Returns null when no machine has been set; Notify methods that call AccessMachine on such a
	/// slot fail on the null.
	/// </summary>
	internal unsafe static BuzzGUI.Machine GetMachine(MachineHandle* handle)
	{
		BuzzGUI.Machine result;
		IntPtr value = new IntPtr(*(int*)handle);
		GCHandle gchandle = (GCHandle)value;
		result = (BuzzGUI.Machine)gchandle.Target;
		return result;
	}

	internal unsafe static BuzzGUI.Machine AccessMachine(MachineHandle* handle)
	{
		BuzzGUI.Machine result;
		IntPtr value = new IntPtr(*(int*)handle);
		GCHandle gchandle = (GCHandle)value;
		result = (BuzzGUI.Machine)gchandle.Target;
		return result;
	}

	[DebuggerStepThrough]
	internal unsafe static ParamWndHandle* AllocParamWndHandle(ParamWndHandle* handle)
	{
		IntPtr value = (IntPtr)GCHandle.Alloc(null);
		*(int*)handle = value.ToInt32();
		return handle;
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeParamWndHandle(ParamWndHandle* handle)
	{
		IntPtr value = new IntPtr(*(int*)handle);
		GCHandle gchandle = (GCHandle)value;
		gchandle.Free();
		*(int*)handle = 0;
	}

	/// <summary>
	/// Replaces the target only; the previous window object is dropped from the handle, not closed.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static ParamWndHandle* SetParamWnd(ParamWndHandle* handle, BuzzGUI.ManagedParamWnd paramWnd)
	{
		ParamWndHandle* result;
		IntPtr value = new IntPtr(*(int*)handle);
		GCHandle gchandle = (GCHandle)value;
		gchandle.Target = paramWnd;
		result = handle;
		return result;
	}

	/// <summary>
	/// Returns null until CreateParameterWindow stores a window, which is what HasParameterWindow
	/// and UpdateParameterValues test for.
	/// </summary>
	internal unsafe static BuzzGUI.ManagedParamWnd GetParamWnd(ParamWndHandle* handle)
	{
		BuzzGUI.ManagedParamWnd result;
		IntPtr value = new IntPtr(*(int*)handle);
		GCHandle gchandle = (GCHandle)value;
		result = (BuzzGUI.ManagedParamWnd)gchandle.Target;
		return result;
	}

	internal unsafe static BuzzGUI.ManagedParamWnd AccessParamWnd(ParamWndHandle* handle)
	{
		BuzzGUI.ManagedParamWnd result;
		IntPtr value = new IntPtr(*(int*)handle);
		GCHandle gchandle = (GCHandle)value;
		result = (BuzzGUI.ManagedParamWnd)gchandle.Target;
		return result;
	}
}
