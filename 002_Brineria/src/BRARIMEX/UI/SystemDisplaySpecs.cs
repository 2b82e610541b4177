/*
 * Reports display figures read live from Unity on every property get rather than storing them. One
 * shared instance is built on first access to Mono, and building it logs the device name, the
 * system and rendering display sizes, and the DPI once.
 */
using UnityEngine;

namespace BRARIMEX.UI
{
	public class SystemDisplaySpecs : IDisplaySpecs
	{
		//----------------------------------------
		#region Constructors
		//----------------------------------------

		public SystemDisplaySpecs()
		{
			var display = Display.main;
			Debug.Log(string.Format("Device: Name: {0} Model: {1} Type: {2}", SystemInfo.deviceName, SystemInfo.deviceModel, SystemInfo.deviceType));
			Debug.Log(string.Format("Display System: H:{0} W:{1} Render: H:{2} W:{3}", display.systemHeight, display.systemWidth, display.renderingHeight, display.renderingWidth));
			Debug.Log(string.Format("DPI: {0}", this.DeviceDPI));
		}

		/// <summary>
		/// Gets the singleton instance.
		/// </summary>
		/// <value>The instance.</value>
		public static SystemDisplaySpecs Mono
		{
			// The ?? assignment builds the instance on the first read only; later reads return the
			// same object.
			get { return mono ?? (mono = new SystemDisplaySpecs()); }
		}

		//----------------------------------------
		#endregion  // Constructors

		//----------------------------------------
		#region Properties
		//----------------------------------------

		public int DeviceDPI
		{
			get { return GetDeviceDPI(this.isMobile); }
		}
		
		public bool IsMobile
		{
			get { return Application.isMobilePlatform; }
		}

		public Resolution Resolution
		{
			get { return Screen.currentResolution; }
		}

		//----------------------------------------
		#endregion  // EndProperties

		protected static int GetDeviceDPI(bool mobile)
		{
			// Query OS  -- docs say some devices might not report accurately
			var dpi = Screen.dpi;
			// A zero or negative reading counts as unknown and falls through to the platform
			// reference DPI; a positive one such as 401.7 is truncated to 401.
			if ( dpi > 0.0f )
			{
				return (int)dpi;
			}
			
			// Get a reference DPI based on platform
			return DeviceDisplay.GetReferenceDPI(mobile);
		}
			
		private static SystemDisplaySpecs mono;

		protected bool isMobile;
	}
}
