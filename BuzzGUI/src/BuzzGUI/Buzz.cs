namespace BuzzGUI
{
	// The host program as the GUI sees it; Module1's CBuzzGUI functions raise its notifications.
	internal class Buzz : PropertyChangedBase
	{
		public Song song;
		public Interfaces.Tuple<double, double> vuMeterLevel;
	}
}
