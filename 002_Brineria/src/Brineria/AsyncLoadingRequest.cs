/*
 * Holds one asynchronous load's key, its loaded and loading flags, the resulting resource, and the
 * callbacks that take that resource.
 */
using UnityEngine;
using BRARIMEX;
using System;

namespace Brineria
{
	public class AsyncLoadingRequest<TSubject, TKey>
	{
		public TKey key;
		public bool loaded;
		public TSubject resource;
		public bool loading;
		public EventList<Action<TSubject>> callbacks;
	}
}
