using System.Runtime.InteropServices;

// The native types that the module's code names. Only pointers to them cross the bridge, so each
// is declared with the size that the offsets in Module1 read; a handle slot is an int.

internal enum __enative_startup_state
{
	__uninitialized,
	__initializing,
	__initialized
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct MessageHandle
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct GuiHandle
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct MachineHandle
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct ParamWndHandle
{
}

internal struct sstr
{
}

internal struct SstrList
{
}

internal struct MacInterfaceList
{
}

internal struct CGUIMacInterface
{
}

internal struct CGUISongInterface
{
}

// A host machine as the GUI reads it: how many parameters it has and where their current values are.
internal unsafe struct CBuzzMacInterface
{
	public int ParameterCount;
	public int* ParameterValues;
}

internal struct _EXCEPTION_POINTERS
{
}

internal struct HINSTANCE__
{
}

internal struct HWND__
{
}

internal struct HMENU__
{
}

internal struct tagWNDCLASSA
{
}

internal struct tagPOINT
{
	public int x;
	public int y;
}

internal struct tagRECT
{
	public int left;
	public int top;
	public int right;
	public int bottom;
}

internal struct tagWINDOWPLACEMENT
{
	public uint length;
	public uint flags;
	public uint showCmd;
	public tagPOINT ptMinPosition;
	public tagPOINT ptMaxPosition;
	public tagRECT rcNormalPosition;
}

namespace std
{
	// The C++ library's string (std::string).
	[StructLayout(LayoutKind.Sequential, Size = 28)]
	internal struct basic_string
	{
		[StructLayout(LayoutKind.Sequential, Size = 4)]
		internal struct _Size_type_nosscl
		{
		}
	}

	[StructLayout(LayoutKind.Sequential, Size = 12)]
	internal struct exception
	{
	}

	// The message string follows the 12 bytes of std.exception.
	[StructLayout(LayoutKind.Sequential, Size = 40)]
	internal struct logic_error
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 40)]
	internal struct runtime_error
	{
	}

	// A next pointer, then a facet pointer; the code reads both at pointer-sized offsets.
	internal struct _Fac_node
	{
	}

	internal struct _Container_base_aux
	{
	}

	internal struct bg
	{
	}

	internal struct dw
	{
	}

	internal struct ec
	{
	}

	internal struct locale
	{
		internal struct facet
		{
		}
	}
}

namespace CrtImplementationDetails
{
	internal class Progress
	{
		internal enum State
		{
			Uninitialized,
			Started,
			Completed
		}
	}

	// The load message slot that Initialize's stages write their failure messages to.
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct LanguageSupport
	{
	}

	// Names this module for GetThisModuleHandle.
	internal class ThisModule
	{
	}
}

namespace BuzzGUI
{
	// The host's GUI object: the managed meter GUI's handle slot at 0.
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct GUI
	{
	}

	// The module-side machine object: the Machine's handle slot at +8, the parameter window's at +12.
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct CGUIMac
	{
	}

	internal struct CGUISong
	{
	}

	internal struct CBuzzGUI
	{
	}
}
