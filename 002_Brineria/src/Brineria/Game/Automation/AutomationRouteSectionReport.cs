/*
 * Checks a recorded history of analytic events against one route section, where each route names a
 * transform. Depending on the options, it requires that events appear in the section's route order
 * and that each route's transform occurs an exact number of times. The constructor groups routes
 * by transform name, ignoring case, so history entries can be matched to routes. Process then runs
 * the enabled checks and records failures either per route or as common errors. Success holds only
 * when both stores are empty, and WriteReport renders the result route by route.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.IO;

namespace Brineria.Game.Automation
{
	public class AutomationRouteSectionReport : AutomationReport
	{
		public readonly RouteSection section;
		public readonly RouteSectionReportOptions options;

		protected readonly IList<Fact> errors;
		protected readonly AutomationFactsByKey<RouteInfo> errorsByRoute;
		/// <summary>
		/// Maps each transform name to the routes that use it, each with its position in
		/// section.routes; it is filled once in the constructor.
		/// </summary>
		protected readonly Dictionary<string, IList<RouteInfoEntry>> routesByTransform;

		public AutomationRouteSectionReport( RouteSection section, RouteSectionReportOptions options )
		{
			if( options == null )
				throw new System.ArgumentNullException( "options" );

			//! NOTE: it's manadatory that one report only for one section
			this.section = section;
			this.options = options;

			errorsByRoute = new AutomationFactsByKey<RouteInfo>();
			errors = new DynamicArray<Fact>();
			routesByTransform = new Dictionary<string, IList<RouteInfoEntry>>( StringComparer.OrdinalIgnoreCase );
			GroupByRouteTransform( section, routesByTransform );
		} // ctor

		public bool Success
		{
			get
			{
				if( !errorsByRoute.IsEmpty )
					return false;

				if( errors.Count > 0 )
					return false;

				return true;
			} // get
		} // Success

		public void Process( AnalyticEventHistory history )
		{
			// Both checks append to the same error stores, so calling Process twice records every
			// failure twice.
			if( options.validateOrder )
				ValidateOrder( history );

			// A value of zero or less turns the count check off.
			if( options.exactMatchCount > 0 )
				ValidateMatchCount( history );
		} // Process

		/// <inheritdoc/>
		protected override void WriteReport( ITextWriter textWriter, ReportVerbosityType verbosity )
		{
			using( var writer = IndentedWriter.Get( textWriter ) )
			{
				var routes = section.routes;
				// Success is read once for the header; the same variable is then reused for each
				// route inside the loop.
				var everythingIsOK = Success;
				writer.WriteFormatLine( "# Report of testing '{0}' events section", section.name );
				writer.WriteFormatLine( "# Result: {0}", everythingIsOK ? "SUCCESS" : "FAIL" );

				if( verbosity >= ReportVerbosityType.Details )
				{
					int commonErrorCount = errors.Count;
					if( commonErrorCount > 0 )
					{
						writer.WriteFormatLine( "## Common Errors [{0}]:", commonErrorCount );
						++writer.Indent;
						for( int i = 0; i < commonErrorCount; ++i )
						{
							writer.WriteLine( errors[ i ].Info.ToString() );
						}
						--writer.Indent;
					}

					writer.WriteFormatLine( "## Routes [{0}]:", routes.size );
					for( int i = 0; i < routes.size; ++i )
					{
						IList<Fact> errors;
						var route = routes[ i ];
						var isRouteContainsErrors = errorsByRoute.GetFacts( route, out errors );
						// A route is OK when it has no entry in errorsByRoute or when its fact
						// list is empty.
						everythingIsOK = !isRouteContainsErrors || errors.Count < 1;
						if( everythingIsOK )
						{
							if( verbosity >= ReportVerbosityType.Verbose )
							{
								writer.WriteFormatLine( "[OK]: '{0}'", route.transform );
							}
						}
						else
						{
							writer.WriteFormat( "[FAIL]: '{0}'", route.transform );
							if( errors.Count > 0 )
							{
								// Only the first failure goes on the FAIL line; the remaining
								// failures are listed, indented, only at Verbose.
								writer.WriteFormatLine( ": {0}", errors[ 0 ].Info );
							}

							if( verbosity >= ReportVerbosityType.Verbose )
							{
								++writer.Indent;
								for( int j = 1, n = errors.Count; j < n; ++j )
								{
									writer.WriteLine( errors[ j ].Info.ToString() );
								}
								--writer.Indent;
							}
						} // if
					} // for
				} // if
			} // using( writer )
		} // WriteReport

		protected void ValidateOrder( AnalyticEventHistory history )
		{
			string otherTransform;
			// Order cannot be checked when one transform maps to two routes, because a history
			// entry would not show which route it belongs to; the check records one common error
			// and stops.
			if( !IsEachTransformNotMoreThanOnce( out otherTransform ) )
			{
				errors.Add( string.Format( "unable to validate order of events because transform {0} occurs more than once within same section!", otherTransform ) );
				return;
			} // if

			var entries = history.entries;
			// expectedIndex advances only on history entries whose name matches a route transform.
			// For example, with routes A, B, C and history A, x, C, B, the indexes 0, 2, 1 are
			// compared with the expected 0, 1, 2, so C and B each get an error.
			for( int i = 0, n = entries.Count, expectedIndex = 0; i < n; ++i )
			{
				IList<RouteInfoEntry> routeEntries;
				var historyEntry = entries[ i ];
				if( !routesByTransform.TryGetValue( historyEntry.name, out routeEntries ) )
					continue;

				// The check above makes sure each list holds exactly one entry at this point.
				var routeEntry = routeEntries[ 0 ];
				if( routeEntry.index != expectedIndex )
				{
					errorsByRoute.Error( routeEntry.route, string.Format( "invalid order of the event route '{0}' - expected '{1}' but was '{2}'", historyEntry.name, routeEntry.index, expectedIndex ) );
				} // if

				++expectedIndex;
			} // for
		} // ValidateOrder

		protected void ValidateMatchCount( AnalyticEventHistory history )
		{
			var expectedCount = options.exactMatchCount;
			var routes = section.routes;
			for( int i = 0; i < routes.size; ++i )
			{
				var route = routes.array[ i ];
				// With exactMatchCount 1, a route whose transform appears twice in history gets an
				// error, and so does a route whose transform never appears.
				var actualCount = history.GetCountByName( route.transform );
				if( actualCount != expectedCount )
				{
					errorsByRoute.Error( route, string.Format( "route occurrence count does not match: expected '{0}' but was '{1}'", expectedCount, actualCount ) );
				} // if
			} // for
		} // ValidateMatchCount

		protected bool IsEachTransformNotMoreThanOnce( out string transform )
		{
			//! NOTE: this method is needed for validating the order of events - in case when route has the same transform within a single section
			var enumerator = routesByTransform.GetEnumerator();
			while( enumerator.MoveNext() )
			{
				var current = enumerator.Current;
				if( current.Value.Count > 1 )
				{
					transform = current.Key;
					return false;
				}
			} // while
			transform = null;
			return true;
		} // IsEachTransformNotMoreThanOnce

		#region NestedTypes
		/// <summary>
		/// Pairs a route with its position in section.routes, which is the position ValidateOrder
		/// expects the route's event to take.
		/// </summary>
		protected struct RouteInfoEntry
		{
			public RouteInfo route;
			/// <summary>
			/// Index within grouped by transform
			/// </summary>
			public int index;
		} // struct RouteInfoEntry

		/// <summary>
		/// Routes are appended in section order, so each list keeps ascending indexes; a transform
		/// shared by two routes produces a list of two.
		/// </summary>
		static protected void GroupByRouteTransform( RouteSection section, IDictionary<string, IList<RouteInfoEntry>> dictionary )
		{
			var routes = section.routes;
			for( int i = 0; i < routes.size; ++i )
			{
				var element = routes[ i ];
				var key = element.transform;
				IList<RouteInfoEntry> list;
				if( !dictionary.TryGetValue( key, out list ) )
				{
					list = new DynamicArray<RouteInfoEntry>();
					dictionary[ key ] = list;
				}

				list.Add( new RouteInfoEntry
				{
					route = element,
					index = i,
				} );
			} // for
		} // GroupByRouteTransform
		#endregion NestedTypes
	} // class AutomationRouteSectionReport
} // namespace Brineria.Game.Automation
