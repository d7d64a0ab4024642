using System.Collections.Generic;
using BuzzGUI.Interfaces;

namespace BuzzGUI
{
	// A host machine. Its parameters are made once, so that views stay subscribed to them, and
	// each reads its value from the host.
	internal class Machine : PropertyChangedBase
	{
		readonly IParameterGroup[] parameterGroups;

		internal unsafe Machine(CBuzzMacInterface* host)
		{
			parameterGroups = new IParameterGroup[] { new ParameterGroup(host) };
		}

		public IEnumerable<IParameterGroup> ParameterGroups
		{
			get { return parameterGroups; }
		}
	}

	internal class ParameterGroup : IParameterGroup
	{
		readonly IParameter[] parameters;

		internal unsafe ParameterGroup(CBuzzMacInterface* host)
		{
			parameters = new IParameter[host->ParameterCount];
			for (int i = 0; i < parameters.Length; i++)
			{
				parameters[i] = new Parameter(host->ParameterValues + i);
			}
		}

		public IEnumerable<IParameter> Parameters
		{
			get { return parameters; }
		}
	}

	internal class Parameter : PropertyChangedBase, IParameter
	{
		readonly unsafe int* value;

		internal unsafe Parameter(int* value)
		{
			this.value = value;
		}

		public unsafe int Value
		{
			get { return *value; }
		}
	}
}
