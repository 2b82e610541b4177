/*
 * Sorts local notification values by ascending fireData, using that field's own CompareTo; Default
 * hands out one shared comparer.
 */
using Brineria.Game;
using System;
using System.Collections.Generic;

namespace Brineria.Game.Controllers {
	public class LocalNotificationVOComparer : IComparer<LocalNotificationVO> {

		#region Constructor:

		public LocalNotificationVOComparer() { }

		#endregion

		#region Static Constants:

		static IComparer<LocalNotificationVO> defaultComparer;
		/// <summary>
		/// Gets a shared instance of <see cref="LocalNotificationVOComparer"/>.
		/// </summary>
		public static IComparer<LocalNotificationVO> Default {
			// Created on first read without locking; later reads return the same instance.
			get { return defaultComparer ?? (defaultComparer = new LocalNotificationVOComparer()); }
		}

		#endregion

		public int Compare(LocalNotificationVO x, LocalNotificationVO y) {
			return x.fireData.CompareTo(y.fireData);
		}
	}
}
