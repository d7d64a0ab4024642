/*
 * Turns a gain value into the width of a mask rectangle over a meter rectangle, refreshed every 20
 * ms by a dispatcher timer that reads the float behind mingain.
 */
namespace BuzzGUI;

internal class ManagedGUI
{
	public System.Windows.Interop.HwndSource HS;
	public System.Windows.Controls.UserControl Control;
	public System.Windows.Shapes.Rectangle MeterRectangle;
	public System.Windows.Shapes.Rectangle MaskRectangle;
	public System.Windows.Threading.DispatcherTimer Timer;
	public unsafe float* mingain;

	public unsafe ManagedGUI(System.Windows.Controls.UserControl uc)
	{
		Control = uc;
		MeterRectangle = uc.FindName("meter") as System.Windows.Shapes.Rectangle;
		MaskRectangle = Control.FindName("mask") as System.Windows.Shapes.Rectangle;
		mingain = null;
	}
	
	public void StartTimer()
	{
		Timer= new System.Windows.Threading.DispatcherTimer();
		Timer.Interval = new System.TimeSpan(0,0,0,0,20);
		Timer.Tick += new System.EventHandler(TimerTick);
		Timer.Start();
	}

	public void StopTimer()
	{
		// StartTimer must have run first, since Timer is only created there.
		Timer.Stop();
		Timer = null;
	}


	public unsafe void TimerTick(object sender, System.EventArgs e)
	{
		double l;

		var pmingain = mingain;

		if (pmingain == null)
		{
			// While mingain is null, the mask spans the whole meter width.
			MaskRectangle.Width=MeterRectangle.ActualWidth;
			return;
		}
		// Each tick overwrites the value it reads with 123, so a value still equal to 123 is
		// skipped and the mask keeps its width.
		if (*pmingain == 123)
			return;
		
		var g = *pmingain;
		*pmingain=123;
		// Example: g = 0.1 gives -20 dB, which lies inside the clamp to -30..0, so a 300-wide
		// meter gets a mask width of 300 * 10 / 30 = 100; g = 0 gives negative infinity, which is
		// clamped to -30, so the width is 0.
		l = System.Math.Log10(g)*20;
		if (-30 > l)
			l = -30;
		if (0 < l)
			l = 0;
		l = MeterRectangle.ActualWidth * (l + 30) / 30;
		MaskRectangle.Width = l;
	}
	
}
