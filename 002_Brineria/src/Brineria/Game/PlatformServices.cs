/*
 * Implements INativeActivity for each mobile platform. The Android version creates a Java helper
 * class once its properties are set and asks that class for the restricted-profile flag, logging
 * any exception and answering false. Its other flag, and both flags of the iOS version, always
 * answer false.
 */
using System;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace Brineria.Game
{
	/// <summary>
	/// Android-specific activity management.
	/// </summary>
	public class AndroidActivity : DisposableObject, IInitializingService, INativeActivity
	{
		protected AndroidJavaClass jcUtils;

		#region native activity

		public bool IsRestrictedBrowserProfile
		{
			get
			{
				try
				{
					// Before AfterPropertiesSet, after a failed lookup, or after Dispose, jcUtils
					// is null and the property reports false.
					if(jcUtils!=null)
						return jcUtils.CallStatic<bool> ("isRestrictedProfile");
				}
				catch(Exception ex)
				{
					Debug.LogException(ex);
				}
				return false;
			}
		}

		public bool IsGuidedAcccess
		{
			get
			{
				return false;
			}
		}

		#endregion

		#region IInitializingService implementation

		public void AfterPropertiesSet(Brineria.MVCS.IContext context)
		{
			try
			{
				jcUtils = new AndroidJavaClass("com.cytera.moana.Utils");
			}
			catch(Exception ex)
			{
				Debug.LogException(ex);
			}
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			Disposer.Dispose(jcUtils);
			// Cleared, so the property returns false after disposal instead of calling a released
			// object.
			jcUtils = null;
		}
	}

	/// <summary>
	/// iOS specific activity management.
	/// </summary>
	public class IOSActivity : INativeActivity
	{
		#region native activity

		public bool IsRestrictedBrowserProfile
		{
			get
			{
				return false;
			}
		}

		public bool IsGuidedAcccess
		{
			get
			{
				return false;
			}
		}

		#endregion
	}
}
