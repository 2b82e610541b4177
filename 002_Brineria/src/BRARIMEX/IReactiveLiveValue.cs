/*
 * A settable list of change callbacks, each given the value, plus an integer Silence.
 */
using System;

namespace BRARIMEX
{
	public interface IReactiveLiveValue
	{
		EventList<Action<IReactiveLiveValue>> ValueChanged { get; set; }

		int Silence { get; set; }
	}
}
