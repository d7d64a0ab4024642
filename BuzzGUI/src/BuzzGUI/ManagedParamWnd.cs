using System;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Markup;

namespace BuzzGUI
{
	// A machine's parameter window: the view that the host names in Global.ParameterWindowPath,
	// bound to the machine, owned by the host's window and placed where the host asks.
	internal class ManagedParamWnd
	{
		public Window WPFWindow;

		public unsafe ManagedParamWnd(Machine machine, HWND__* parent, int x, int y)
		{
			using (FileStream stream = File.OpenRead(Global.ParameterWindowPath))
			{
				WPFWindow = (Window)XamlReader.Load(stream);
			}
			ParameterWindow.ParameterWindowVM parameterWindowVM = new ParameterWindow.ParameterWindowVM();
			parameterWindowVM.Machine = machine;
			WPFWindow.DataContext = parameterWindowVM;
			new WindowInteropHelper(WPFWindow).Owner = (IntPtr)parent;
			WPFWindow.WindowStartupLocation = WindowStartupLocation.Manual;
			WPFWindow.Left = x;
			WPFWindow.Top = y;
		}

		public void Show(bool show)
		{
			if (show)
			{
				WPFWindow.Show();
			}
			else
			{
				WPFWindow.Hide();
			}
		}
	}
}
