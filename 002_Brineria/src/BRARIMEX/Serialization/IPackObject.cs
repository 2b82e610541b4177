using System;
using System.Collections.Generic;
using BRARIMEX.Runtime.Serialization;

namespace BRARIMEX.Serialization
{
	public interface IPackObject : IPackReadOnly, IPackWriteOnly, IDisposable
	{
		new PackValue this[PackKey key] { get; set; }

		void CopyKeysTo(IList<PackKey> keys);

		bool Remove(PackKey key);

		void Clear();
	}
}
