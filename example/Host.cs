/*
 * Calls the module's bridge functions in the order a host would: it builds the GUI side, points it
 * at the parameter window view beside the executable, and subscribes printing listeners. It then
 * adds two machines backed by pinned int arrays and fires each notification once. Each printed
 * line shows which object raised which property name.
 */
using System;
using System.ComponentModel;
using System.IO;

// A stand-in for the host program: it makes the calls that the host's native code makes into the
// module, and a listener prints each change it receives, as a view would. WPF is not called.
internal static unsafe class Host
{
	static void Listen(string name, INotifyPropertyChanged source)
	{
		// The same notification raised on buzz and on song prints twice, once under each prefix.
		source.PropertyChanged += (sender, e) => Console.WriteLine(name + ": " + e.PropertyName);
	}

	static void Main()
	{
		BuzzGUI.CBuzzGUI buzzGui;
		BuzzGUI.CGUISong guiSong;
		Console.WriteLine("module initialized: " + Module1.IsInitialized());

		// Sent before the GUI side exists: dropped.
		Module1.NotifyPlayPositionChanged(&buzzGui);
		Console.WriteLine("play position sent before the GUI side: dropped");

		Module1.ConstructBuzzGUI(&buzzGui);
		string view = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ParameterWindow.xaml");
		// The path goes in as a NUL-terminated ASCII byte string, pinned only for the call; any
		// non-ASCII character in the directory becomes '?'.
		fixed (byte* path = System.Text.Encoding.ASCII.GetBytes(view + "\0"))
		{
			Module1.SetParameterWindowPath(&buzzGui, (sbyte*)path);
		}
		// The file's absence is only reported here, because no parameter window is ever opened
		// from this path.
		Console.WriteLine("parameter window view: " + BuzzGUI.Global.ParameterWindowPath + (File.Exists(BuzzGUI.Global.ParameterWindowPath) ? "" : " (missing)"));
		Listen("buzz", BuzzGUI.Global.buzz);
		Listen("song", BuzzGUI.Global.buzz.song);
		Listen("app", BuzzGUI.Global.app);
		// This handler runs beside the "buzz" listener, so VUMeterLevel prints its name and then
		// the pair read back from vuMeterLevel.
		BuzzGUI.Global.buzz.PropertyChanged += (sender, e) =>
		{
			if (e.PropertyName == "VUMeterLevel")
			{
				Console.WriteLine("  VU level: " + BuzzGUI.Global.buzz.vuMeterLevel.Item1 + ", " + BuzzGUI.Global.buzz.vuMeterLevel.Item2);
			}
		};

		int[] values1 = { 64, 0, 127 };
		int[] values2 = { 32, 96 };
		// Each Parameter keeps a raw int* into these arrays, so the machines' values may only be
		// read inside this block.
		fixed (int* v1 = values1, v2 = values2)
		{
			CBuzzMacInterface host1 = new CBuzzMacInterface { ParameterCount = values1.Length, ParameterValues = v1 };
			CBuzzMacInterface host2 = new CBuzzMacInterface { ParameterCount = values2.Length, ParameterValues = v2 };
			BuzzGUI.CGUIMac* mac1 = (BuzzGUI.CGUIMac*)Module1.AddMachine(&guiSong, &host1);
			BuzzGUI.CGUIMac* mac2 = (BuzzGUI.CGUIMac*)Module1.AddMachine(&guiSong, &host2);
			// Index 0 is machine 1 because Song.AddMachine appends in call order.
			BuzzGUI.Machine machine1 = BuzzGUI.Global.buzz.song.machines[0];
			Listen("machine 1", machine1);
			// Parameters dereference the array on each read, so this write shows up: the loop
			// prints 64, 100, 127.
			values1[1] = 100;
			foreach (BuzzGUI.Interfaces.IParameterGroup group in machine1.ParameterGroups)
			{
				foreach (BuzzGUI.Interfaces.IParameter parameter in group.Parameters)
				{
					Console.WriteLine("machine 1 parameter: " + parameter.Value);
				}
			}

			Module1.NotifyActiveViewChanged(&buzzGui);
			Module1.NotifyBpmChanged(&buzzGui);
			Module1.NotifyTpbChanged(&buzzGui);
			Module1.NotifyMasterVolumeChanged(&buzzGui);
			Module1.NotifyPlayingChanged(&buzzGui);
			Module1.NotifyRecordingChanged(&buzzGui);
			Module1.NotifyLoopingChanged(&buzzGui);
			Module1.NotifyAudioDeviceDisabledChanged(&buzzGui);
			Module1.NotifyThemeChanged(&buzzGui);
			Module1.NotifyPlayPositionChanged(&buzzGui);
			Module1.SetVUMeterLevel(&buzzGui, 0.5, 0.25);
			Module1.NotifyTracksAdded(mac1);
			Module1.NotifyTracksRemoved(mac1);
			Module1.NotifyPresetsChanged(mac1);
			Module1.NotifyLoopChanged(&guiSong);
			// With mac2 removed, one machine is left and the printed count is 1.
			Module1.RemoveMachine(mac2);
			Console.WriteLine("machines in the song: " + BuzzGUI.Global.buzz.song.machines.Count);
		}
	}
}
