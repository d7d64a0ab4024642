using System.Collections.Generic;

namespace BuzzGUI
{
	internal class Song : PropertyChangedBase
	{
		internal readonly List<Machine> machines = new List<Machine>();

		// Makes the module-side object of a host machine: a CGUIMac whose machine slot holds a new
		// Machine and whose parameter window slot is empty.
		internal unsafe CGUIMacInterface* AddMachine(CBuzzMacInterface* pbmi)
		{
			CGUIMac* mac = (CGUIMac*)Module1.@new((uint)sizeof(CGUIMac));
			Module1.AllocMachineHandle((MachineHandle*)((nint)mac + 8));
			Module1.AllocParamWndHandle((ParamWndHandle*)((nint)mac + 12));
			Machine machine = new Machine(pbmi);
			Module1.SetMachine((MachineHandle*)((nint)mac + 8), machine);
			machines.Add(machine);
			return (CGUIMacInterface*)mac;
		}

		internal unsafe void Remove(CGUIMac* pmac)
		{
			machines.Remove(Module1.GetMachine((MachineHandle*)((nint)pmac + 8)));
			Module1.FreeMachineHandle((MachineHandle*)((nint)pmac + 8));
			Module1.FreeParamWndHandle((ParamWndHandle*)((nint)pmac + 12));
			Module1.delete(pmac);
		}

		public void ThemeChanged()
		{
			OnPropertyChanged("Theme");
		}
	}
}
