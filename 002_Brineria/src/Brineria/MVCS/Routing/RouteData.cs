/*
 * Pooled route data holding two value stores, Values and DataTokens, which are created on first
 * access from RouteValuesFactory.Get. It also holds a read-only DynamicTokens set from outside.
 * ParseUrlQuery copies the query part of a URL into DataTokens. SaveState returns a pooled memento
 * that snapshots both stores, which RouteCollection uses to restore them between entries. Dispose
 * disposes both stores, clears the tokens reference and returns the instance to the static stack
 * once.
 */
using System;
using System.Collections;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.MVCS.Routing
{
	public class RouteData : IRouteData, IDisposable
	{
		private static readonly Stack cache = new Stack();
		
		public static RouteData Get()
		{
			if (cache.Count < 1)
			{
				return new RouteData();
			}

			RouteData value = (RouteData) cache.Pop();
			value._inCache = false;
			return value;
		}

		private bool _inCache;

		private IRouteValues _values;

		private IRouteValues _dataTokens;
		
		private IRouteValuesReadOnly _dynamicTokens;

		public RouteData()
		{
		}

		public IRouteValues Values
		{
			// The store is created lazily, so a RouteData whose Values was never read still holds
			// null. SaveStateOf checks for that null.
			get { return _values ?? (_values = RouteValuesFactory.Get()); }
		}

		public IRouteValues DataTokens
		{
			get { return _dataTokens ?? (_dataTokens = RouteValuesFactory.Get()); }
		}

		public IRouteValuesReadOnly DynamicTokens
		{
			get { return _dynamicTokens; }
			set { _dynamicTokens = value; }
		}

		/// <inheritdoc />
		public void ParseUrlQuery(string url)
		{
			if (string.IsNullOrEmpty(url))
			{
				return;
			}

			int i = url.IndexOf('?');
			if (i < 0)
			{
				return;
			}

			// Parsing starts just after the first '?'. For example, "a/b?x=1&y" parses "x=1&y".
			ParseQuery(new TextPiece(url, i + 1));
		}

		public IRouteDataMemento SaveState()
		{
			Memento memento = Memento.Get();
			memento.SaveStateOf(this);
			return memento;
		}

		public void Dispose()
		{
			_dynamicTokens = null;
			// Each statement pair shares a line, and the null assignment runs whether or not the
			// store existed.
			if (_values != null) _values.Dispose(); _values = null;
			if (_dataTokens != null) _dataTokens.Dispose(); _dataTokens = null;
			
			if (_inCache) return;
			cache.Push(this);
			_inCache = true;
		}

		/// <summary>
		///     Parses query strings to set up values.
		/// </summary>
		/// <param name="query">
		///     The query string to parse.
		/// </param>
		protected void ParseQuery(TextPiece query)
		{
			using (DynamicArray<TextPiece> sections = DynamicArray<TextPiece>.Get())
			{
				if (query.Split('&', sections) > 0)
				{
					IRouteValues store = DataTokens;
					using (DynamicArray<TextPiece> pair = DynamicArray<TextPiece>.Get())
					{
						for (int i = 0; i < sections.size; i++)
						{
							TextPiece section = sections.array[i];
							// Sections that begin with '{' are skipped and never become tokens.
							if (section.StartsWith('{'))
							{
								continue;
							}

							pair.Clear();
							section.Split('=', pair);

							// The key is the text before '=' and the value is the piece after it,
							// or an empty string when there is no '='. So "y" stores y as an empty
							// string. Set is called with overwrite false.
							store.Set(pair.array[0].AsText(), pair.size > 1 ? pair.array[1].AsText() : string.Empty, false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Snapshots a RouteData's two stores and is pooled in its own static stack, separate from
		/// the RouteData pool.
		/// </summary>
		private sealed class Memento : IRouteDataMemento, IDisposable
		{
			private static readonly Stack cache = new Stack();

			public static Memento Get()
			{
				if (cache.Count < 1)
				{
					return new Memento();
				}
				
				Memento value = (Memento) cache.Pop();
				value._inCache = false;
				return value;
			}
			
			private bool _inCache;
			
			private RouteValuesSave _saveOfValues;

			private RouteValuesSave _saveOfDataTokens;

			private Memento()
			{
				_inCache = false;
				_saveOfValues = default(RouteValuesSave);
				_saveOfDataTokens = default(RouteValuesSave);
			}
			
			public void SaveStateOf(RouteData source)
			{
				if (source == null) throw new ArgumentNullException("source");
				
				// A store that does not exist yet has no snapshot. Disposing the slot clears
				// whatever an earlier use of this pooled memento left in it.
				if (source._values == null)
				{
					_saveOfValues.Dispose();
				}
				else
				{
					_saveOfValues.Save(source._values);
				}
				
				if (source._dataTokens == null)
				{
					_saveOfDataTokens.Dispose();
				}
				else
				{
					_saveOfDataTokens.Save(source._dataTokens);
				}
			}

			public void Restore()
			{
				_saveOfValues.Restore(safely: true);
				_saveOfDataTokens.Restore(safely: true);
			}

			public void Dispose()
			{
				_saveOfValues.Dispose();
				_saveOfDataTokens.Dispose();
				
				if (_inCache) return;
				cache.Push(this);
				_inCache = true;
			}
		}
	}
}
