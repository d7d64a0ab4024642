using System.ComponentModel;

namespace BuzzGUI
{
	// The change notifications of the GUI-side objects. Module1 raises some through the field
	// itself; views subscribe through the event.
	internal class PropertyChangedBase : INotifyPropertyChanged
	{
		public PropertyChangedEventHandler propertyChanged;

		public event PropertyChangedEventHandler PropertyChanged
		{
			add { propertyChanged += value; }
			remove { propertyChanged -= value; }
		}

		public void OnPropertyChanged(string name)
		{
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}
	}
}
