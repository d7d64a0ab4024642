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
			Module1.AllocMachineHandle((ea*)((nint)mac + 8));
			Module1.AllocParamWndHandle((eb*)((nint)mac + 12));
			Machine machine = new Machine(pbmi);
			Module1.SetMachine((ea*)((nint)mac + 8), machine);
			machines.Add(machine);
			return (CGUIMacInterface*)mac;
		}

		internal unsafe void Remove(CGUIMac* pmac)
		{
			machines.Remove(Module1.GetMachine((ea*)((nint)pmac + 8)));
			Module1.FreeMachineHandle((ea*)((nint)pmac + 8));
			Module1.FreeParamWndHandle((eb*)((nint)pmac + 12));
			Module1.delete(pmac);
		}

		public void ThemeChanged()
		{
			OnPropertyChanged("Theme");
		}
	}
}
