using System;
using BRARIMEX.Runtime.Serialization;

namespace BRARIMEX.Serialization
{
	public interface IPackObject : IPackReadOnly, IPackWriteOnly, IDisposable
	{
		new PackValue this[PackKey key] { get; set; }

		bool Remove(PackKey key);

		void Clear();
	}
}
