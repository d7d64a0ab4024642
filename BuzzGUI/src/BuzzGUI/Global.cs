namespace BuzzGUI
{
	// The GUI side's objects, created by Module1.ConstructBuzzGUI; the host sets ParameterWindowPath.
	internal static class Global
	{
		public static Buzz buzz;
		public static App app;
		public static string ParameterWindowPath;
	}
}
