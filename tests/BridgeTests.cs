/*
 * Checks that each bridge call raises the expected property names, in order, on the expected
 * GUI-side object. The constructor rebuilds the Global objects, so every test starts from a fresh
 * buzz, song and app. This lets tests set Global.buzz or its song to null without affecting the
 * others. Listen collects the raised names so that assertions compare whole sequences.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BuzzGUI;
using Xunit;

// The host's calls into the GUI side. The bridge functions don't read their host object, so null
// stands for it.
public unsafe class BridgeTests
{
	public BridgeTests()
	{
		// xUnit creates a new instance for each test, so this runs before every test.
		Module1.ConstructBuzzGUI(null);
	}

	static List<string> Listen(INotifyPropertyChanged source)
	{
		List<string> raised = new List<string>();
		source.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);
		return raised;
	}

	[Fact]
	public void EachHostNotificationRaisesItsOwnName()
	{
		(string, Action)[] notifications =
		{
			("ActiveView", () => Module1.NotifyActiveViewChanged(null)),
			("BPM", () => Module1.NotifyBpmChanged(null)),
			("TPB", () => Module1.NotifyTpbChanged(null)),
			("MasterVolume", () => Module1.NotifyMasterVolumeChanged(null)),
			("Playing", () => Module1.NotifyPlayingChanged(null)),
			("Recording", () => Module1.NotifyRecordingChanged(null)),
			("Looping", () => Module1.NotifyLoopingChanged(null)),
			("AudioDeviceDisabled", () => Module1.NotifyAudioDeviceDisabledChanged(null)),
			("VUMeterLevel", () => Module1.SetVUMeterLevel(null, 0, 0)),
		};
		// This first pass runs before any listener exists, so it shows that raising with no
		// subscriber does nothing. Only the second pass is recorded.
		foreach ((string, Action) notification in notifications)
		{
			notification.Item2();
		}
		List<string> raised = Listen(Global.buzz);
		List<string> songRaised = Listen(Global.buzz.song);
		foreach ((string, Action) notification in notifications)
		{
			notification.Item2();
		}
		Module1.NotifyLoopChanged(null);
		// Equality of the whole sequence means each call raised exactly its own name on buzz. It
		// also means NotifyLoopChanged raised nothing there.
		Assert.Equal(notifications.Select(n => n.Item1), raised);
		// The loop notification goes to the song alone, as two names: LoopStart, then LoopEnd.
		Assert.Equal(new[] { "LoopStart", "LoopEnd" }, songRaised);
		fixed (byte* path = System.Text.Encoding.ASCII.GetBytes("view.xaml\0"))
		{
			Module1.SetParameterWindowPath(null, (sbyte*)path);
		}
		// The terminating NUL is not part of the stored path.
		Assert.Equal("view.xaml", Global.ParameterWindowPath);
	}

	[Fact]
	public void VUPairIsStoredBeforeItIsRaised()
	{
		BuzzGUI.Interfaces.Tuple<double, double> seen = null;
		// The handler reads the field during the event, so the test passes only if the pair was
		// stored before it was raised.
		Global.buzz.PropertyChanged += (sender, e) => seen = Global.buzz.vuMeterLevel;
		Module1.SetVUMeterLevel(null, 0.5, 0.25);
		Assert.Equal(0.5, seen.Item1);
		Assert.Equal(0.25, seen.Item2);
	}

	[Fact]
	public void PlayPositionIsDroppedWhileBuzzOrSongIsMissing()
	{
		List<string> raised = Listen(Global.buzz.song);
		Module1.NotifyPlayPositionChanged(null);
		Assert.Equal(new[] { "PlayPosition" }, raised);
		// With the song and then buzz set to null, the calls must not throw; nothing is asserted
		// after them.
		Global.buzz.song = null;
		Module1.NotifyPlayPositionChanged(null);
		Global.buzz = null;
		Module1.NotifyPlayPositionChanged(null);
	}

	[Fact]
	public void ThemeReachesAppAndSongAndAppAloneWithNoSong()
	{
		List<string> appRaised = Listen(Global.app);
		List<string> songRaised = Listen(Global.buzz.song);
		Module1.NotifyThemeChanged(null);
		Global.buzz.song = null;
		// With no song, Theme still reaches app. That gives app two entries while the detached
		// song keeps one.
		Module1.NotifyThemeChanged(null);
		Assert.Equal(new[] { "Theme", "Theme" }, appRaised);
		Assert.Equal(new[] { "Theme" }, songRaised);
	}

	[Fact]
	public void AddedMachineReadsTheHostAndItsNotificationsCarryIt()
	{
		int[] values = { 10, 20 };
		fixed (int* v = values)
		{
			CBuzzMacInterface host = new CBuzzMacInterface { ParameterCount = 2, ParameterValues = v };
			BuzzGUI.CGUIMac* mac = (BuzzGUI.CGUIMac*)Module1.AddMachine(null, &host);
			// Offset 8 is the same Machine handle slot that Song.AddMachine fills.
			Machine machine = Module1.GetMachine((MachineHandle*)((nint)mac + 8));
			Assert.Equal(new[] { machine }, Global.buzz.song.machines);
			// The new value appears because Parameter reads through its pointer each time.
			values[1] = 30;
			Assert.Equal(new[] { 10, 30 }, machine.ParameterGroups.SelectMany(g => g.Parameters).Select(p => p.Value));

			List<object> senders = new List<object>();
			List<string> raised = new List<string>();
			machine.PropertyChanged += (sender, e) => { senders.Add(sender); raised.Add(e.PropertyName); };
			Module1.NotifyTracksAdded(mac);
			Module1.NotifyTracksRemoved(mac);
			Module1.NotifyPresetsChanged(mac);
			Assert.Equal(new[] { "TrackCount", "TrackCount", "Presets" }, raised);
			// The sender is the Machine itself, not the CGUIMac passed in.
			Assert.All(senders, sender => Assert.Same(machine, sender));

			Module1.RemoveMachine(mac);
			Assert.Empty(Global.buzz.song.machines);
		}
	}
}
