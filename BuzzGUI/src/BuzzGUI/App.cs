namespace BuzzGUI
{
	// The application object. It has no WPF base class, so that the GUI side starts without WPF.
	internal class App : PropertyChangedBase
	{
		public void ThemeChanged()
		{
			OnPropertyChanged("Theme");
		}
	}
}
