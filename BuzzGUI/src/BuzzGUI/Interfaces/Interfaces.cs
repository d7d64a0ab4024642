using System.Collections.Generic;

namespace BuzzGUI.Interfaces
{
	internal interface IParameterGroup
	{
		IEnumerable<IParameter> Parameters { get; }
	}

	internal interface IParameter
	{
		int Value { get; }
	}

	// A pair of values that one notification carries, such as the left and right VU levels.
	internal class Tuple<T1, T2>
	{
		public Tuple(T1 item1, T2 item2)
		{
			Item1 = item1;
			Item2 = item2;
		}

		public T1 Item1 { get; private set; }
		public T2 Item2 { get; private set; }
	}
}
