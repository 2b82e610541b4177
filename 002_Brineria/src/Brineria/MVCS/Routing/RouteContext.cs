/*
 * A pooled context that carries a URL and route data. Get reuses an instance from a static stack
 * or creates a new one. Dispose clears the URL, disposes the data if it is disposable and pushes
 * the instance back. The _inCache flag stops a second Dispose from pushing the same instance
 * twice.
 */
using System;
using System.Collections;

namespace Brineria.MVCS.Routing
{
	/// <summary>
	/// Represents the context of a specific navigation request.
	/// </summary>
	public sealed class RouteContext : IRouteContext, IDisposable
	{
		private static readonly Stack cache = new Stack();
		public static RouteContext Get()
		{
			if (cache.Count < 1)
			{
				return new RouteContext();
			}

			RouteContext value = (RouteContext) cache.Pop();
			value._inCache = false;
			return value;
		}
		
		private string _url;
		
		private bool _inCache;

		private IRouteData _data;

		public RouteContext()
		{
		}
		
		/// <inheritdocs />
		public string Url
		{
			get { return _url; }
			set { _url = value; }
		}

		/// <inheritdocs />
		public IRouteData Data
		{
			get { return _data; }
			set { _data = value; }
		}
		
		public void Dispose()
		{
			_url = null;

			IDisposable disposable = _data as IDisposable;
			if (disposable != null) disposable.Dispose();
			_data = null;
			
			if (_inCache) return;
			cache.Push(this);
			_inCache = true;
		}
	}
}
