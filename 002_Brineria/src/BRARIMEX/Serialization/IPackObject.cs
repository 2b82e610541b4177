/*
 * Disposable read-write pack that joins the read-only and write-only views. It has a single
 * get-set indexer, copies its keys into a list or an array at an offset, and supports removal and
 * clearing.
 */
using System;
using System.Collections.Generic;
using BRARIMEX.Runtime.Serialization;

namespace BRARIMEX.Serialization
{
	public interface IPackObject : IPackReadOnly, IPackWriteOnly, IDisposable
	{
		new PackValue this[PackKey key] { get; set; }

		void CopyKeysTo(IList<PackKey> keys);

		void CopyKeysTo(PackKey[] keys, int offset);

		bool Remove(PackKey key);

		void Clear();
	}
}
