/*
 * Tests the module's runtime support: the start state, the app-domain exit list, lock reference
 * counting, facet registration and method token resolution. All tests share Module1's static
 * state, so parallel runs are turned off. Tests that unload the module reload it before returning,
 * so that the next test finds the module initialized.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The module's start and unload (Module1's C++ runtime support), as its initializer left it.
public unsafe class ModuleTests
{
	static readonly List<string> calls = new List<string>();

	static void First() { calls.Add("first"); }
	static void Middle() { calls.Add("middle"); }
	static void Last() { calls.Add("last"); }

	// Loads the module again after a test unloaded it, as a new domain would.
	static void Reload()
	{
		Module1.ResetUnloading();
		Module1.ConstructModule();
	}

	static long AppDomainExitCount()
	{
		// The list stores begin and end encoded, so both are decoded before the subtraction. The
		// difference is the number of registered entries.
		return (void**)Module1._decode_pointer(Module1.__onexitend_app_domain) - (void**)Module1._decode_pointer(Module1.__onexitbegin_app_domain);
	}

	[Fact]
	public void LoadingLeavesTheModuleInitialized()
	{
		Assert.True(Module1.IsInitialized());
		Assert.Equal(1, Module1.isUnloadHandlerActive);
		Assert.Equal(__enative_startup_state.__initialized, Module1.__native_startup_state);
	}

	[Fact]
	public void UnloadRunsEachExitFunctionOnceLastFirstThenShutsDown()
	{
		calls.Clear();
		Module1._atexit_m_appdomain(&First);
		for (int i = 0; i < 32; i++)
		{
			// Every append must return 0, including any append that has to double a full list.
			Assert.Equal(0, Module1._atexit_m_appdomain(&Middle));
		}
		Module1._atexit_m_appdomain(&Last);
		// Unloading runs the list last registered first: 34 calls, "last" first and "first" last.
		Module1.DomainUnload(null, EventArgs.Empty);
		Assert.Equal(34, calls.Count);
		Assert.Equal("last", calls[0]);
		Assert.Equal("first", calls[33]);
		Assert.False(Module1.isNativeInitialized);
		Assert.Equal(__enative_startup_state.__uninitialized, Module1.__native_startup_state);
		// A second unload runs nothing, because RunExitList set the list pointers to null after
		// the first run.
		Module1.DomainUnload(null, EventArgs.Empty);
		Assert.Equal(34, calls.Count);
		Reload();
		Assert.True(Module1.IsInitialized());
	}

	[Fact]
	public void FailingStageCleansUpAndThrowsItsMessageAndCause()
	{
		Module1.isNativeInitialized = false;
		// The __initializing state makes InitializeDefaultDomain throw. Initialize is expected to
		// wrap that in a ModuleLoadException carrying the default domain stage's message.
		Module1.__native_startup_state = __enative_startup_state.__initializing;
		CrtImplementationDetails.LanguageSupport languageSupport;
		Module1.ConstructLanguageSupport(&languageSupport);
		CrtImplementationDetails.ModuleLoadException error = null;
		try
		{
			Module1.Initialize(&languageSupport);
		}
		catch (CrtImplementationDetails.ModuleLoadException e)
		{
			error = e;
		}
		Module1.DestroyLanguageSupport(&languageSupport);
		Assert.Equal("The C++ module failed to load while attempting to initialize the default appdomain.\n", error.Message);
		Assert.IsType<InvalidOperationException>(error.InnerException);
		Assert.Equal(1, Module1.initializedDomainCount);
		// No app-domain exit list exists, because InitializeCore creates it only after the default
		// domain stage that failed.
		Assert.True(Module1.__onexitbegin_app_domain == null);
		Module1.DomainUnload(null, EventArgs.Empty);
		Reload();
	}

	[Fact]
	public void TheFirstLockReferenceCreatesTheLockAndTheLastFreesIt()
	{
		// After unloading, the lock is gone, so TryEnterLock returns false.
		Module1.DomainUnload(null, EventArgs.Empty);
		Assert.False(Module1.TryEnterLock());
		// With two references taken, the lock stays until the second is released.
		Module1.AddLockReference();
		Module1.AddLockReference();
		Assert.True(Module1.TryEnterLock());
		Module1.ExitLock();
		Module1.ReleaseLockReference();
		Assert.True(Module1.IsLockCreated());
		Module1.ReleaseLockReference();
		Assert.False(Module1.IsLockCreated());
		Reload();
	}

	[Fact]
	public void FacetsAreFreedAtTidyWhichIsRegisteredOncePerFill()
	{
		long registered = AppDomainExitCount();
		Module1.RegisterFacet((std.locale.facet*)Module1.@new(16));
		Module1.RegisterFacet((std.locale.facet*)Module1.@new(16));
		// Only a registration onto an empty list adds an exit entry, so two facets add one entry.
		// After a tidy empties the list, the next facet adds another.
		Assert.Equal(registered + 1, AppDomainExitCount());
		Module1._Fac_tidy_m();
		Assert.True(Module1._Fac_head == null);
		Module1.RegisterFacet((std.locale.facet*)Module1.@new(16));
		Assert.Equal(registered + 2, AppDomainExitCount());
		// This tidy frees the third facet, so later tests start with an empty facet list.
		Module1._Fac_tidy_m();
	}

	[Fact]
	public void MethodTokenResolvesToItsEntryPoint()
	{
		MethodInfo method = typeof(Module1).GetMethod("HasPerProcessStage", BindingFlags.NonPublic | BindingFlags.Static);
		// The method's metadata token is passed in pointer form and should resolve to the same
		// native entry point that reflection reports.
		delegate*<void*> resolved = Module1.ResolveFunctionPointer((delegate*<void*>)(void*)method.MetadataToken);
		Assert.Equal(method.MethodHandle.GetFunctionPointer(), (IntPtr)resolved);
	}
}
