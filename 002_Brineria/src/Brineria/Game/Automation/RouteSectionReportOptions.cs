/*
 * Holds options for a route section report, with one shared default instance; using
 * checkAttributes is a compile error because of its Obsolete attribute.
 */
using System;
using Brineria.Collections;
using UnityEngine;

namespace Brineria.Game.Automation {
	public class RouteSectionReportOptions {
		public static readonly RouteSectionReportOptions Default = new RouteSectionReportOptions();

		[Obsolete("not supported yet", true)] public bool checkAttributes   ;
		public                                      bool validateOrder      ;
		public                                      int  exactMatchCount = -1;
	}
}
