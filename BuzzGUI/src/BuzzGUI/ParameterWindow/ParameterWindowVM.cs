namespace BuzzGUI.ParameterWindow
{
	// What the parameter window's view binds to.
	internal class ParameterWindowVM
	{
		public Machine Machine { get; set; }
	}
}
