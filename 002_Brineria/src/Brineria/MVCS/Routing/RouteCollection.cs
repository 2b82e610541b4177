/*
 * Holds routers and context actions in one object array and runs them in insertion order when
 * Route is called. Before the loop it snapshots the context's route data. It restores that
 * snapshot after each entry, even when the entry throws, so every entry starts from the same
 * values.
 */
using System;
using BRARIMEX;

namespace Brineria.MVCS.Routing
{
	/// <summary>
	/// Represents a collection of routes.
	/// </summary>
	public class RouteCollection : IRouteCollection
	{
		/// <summary>
		/// Entries are added as either IRouter or Action&lt;IRouteContext&gt;. Route skips any
		/// entry that is neither.
		/// </summary>
		protected ArraySize<object> routes;

		public RouteCollection()
		{
			
		}

		/// <inheritdocs />
		public int Count
		{
			get { return routes.size; }
		}

		/// <inheritdocs />
		public void Add(IRouter route)
		{
			Arrays.Add(ref routes.array, ref routes.size, route);
		}

		/// <inheritdocs />
		public void Add(Action<IRouteContext> action)
		{
			Arrays.Add(ref routes.array, ref routes.size, action);
		}

		/// <inheritdocs />
		public bool Remove(object route)
		{
			return Arrays.Remove(routes.array, ref routes.size, route);
		}

		/// <inheritdocs />
		public void Clear()
		{
			Arrays.Clear(routes.array, ref routes.size);
		}

		/// <inheritdocs />
		public void Route(IRouteContext context)
		{
			// With no entries, Route returns before taking a snapshot.
			if (routes.size < 1)
			{
				return;
			}
			
			IRouter router;
			Action<IRouteContext> action;
			// The memento is disposed once the loop ends. If an entry throws, its state is still
			// restored, but the remaining entries do not run.
			using (IRouteDataMemento state = context.Data.SaveState())
			{
				for (int i = 0; i < routes.size; i++)
				{
					try
					{
						router = routes.array[i] as IRouter;
						if (router != null)
						{
							router.Route(context);
							continue;
						}
					
						action = routes.array[i] as Action<IRouteContext>;
						if (action != null)
						{
							action(context);
							continue;
						}
					}
					finally
					{
						// Restore the original values to isolate each iteration
						state.Restore();
					}
				}
			}
		}
	}
}
