/*
 * Typed proxy in which Constant becomes T and Function becomes Func<T>.
 */
using System;

namespace BRARIMEX
{
	public interface ILiveValueProxy<T> : ILiveValueProxy
	{
		new T Constant { get; set; }

		new Func<T> Function { get; set; }
	}
}
