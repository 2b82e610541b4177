/*
 * Holds an editable, serializable set of display figures (DPI, mobile flag, resolution) behind
 * IDisplaySpecs, so a chosen device profile can stand in for the live one. The parameterless
 * constructor seeds the fields from the running platform, and the four-argument one takes them as
 * given. Every property setter goes through the inherited SetProperty. Clone copies the three
 * fields into a fresh instance.
 */
using UnityEngine;
using BRARIMEX;
using BRARIMEX.Reactive;

namespace BRARIMEX.UI
{
	//==================================================================================================================
	// CustomDisplaySpecs
	//==================================================================================================================
	[System.Serializable]
	public class CustomDisplaySpecs : ReactiveObject, System.ICloneable, IDisplaySpecs, System.ICloneable<CustomDisplaySpecs>
	{
		//----------------------------------------
		#region Constructors
		//----------------------------------------

		public CustomDisplaySpecs()
		{
			this.isMobile = Application.isMobilePlatform;
			// The DPI is the platform reference figure picked by the mobile flag, not a reading of
			// Screen.dpi.
			this.deviceDPI = DeviceDisplay.GetReferenceDPI(this.isMobile);
			this.resolution = Screen.currentResolution;
		}
		
		public CustomDisplaySpecs(bool isMobile, int deviceDPI, int width, int height)
		{
			this.deviceDPI = deviceDPI;
			this.isMobile = isMobile;
			// Only width and height are set; every other Resolution member keeps its default
			// value.
			this.resolution = new Resolution
			{
				width = width,
				height = height,
			};
		}
		
		/// <summary>
		/// Forwards to the typed Clone, so ICloneable callers get the same copy, returned as an
		/// object.
		/// </summary>
		System.Object System.ICloneable.Clone()
		{
			return this.Clone();
		}

		//----------------------------------------
		#endregion  // Constructors

		//----------------------------------------
		#region Properties
		//----------------------------------------

		/// <summary>
		/// Gets or sets the device's DPI.
		/// </summary>
		/// <value>The DPI.</value>
		public int DeviceDPI
		{
			get { return this.deviceDPI; }
			set { this.SetProperty(ref this.deviceDPI, value); }
		}

		public bool IsMobile
		{
			get { return this.isMobile; }
			set { this.SetProperty(ref this.isMobile, value); }
		}
		
		public Resolution Resolution
		{
			get { return this.resolution; }
			set { this.SetProperty(ref this.resolution, value); }
		}

		//----------------------------------------
		#endregion  // EndProperties
		
		public CustomDisplaySpecs Clone()
		{
			// The constructor first reads the live platform, then the assignments below overwrite
			// those values directly on the fields, bypassing SetProperty.
			var copy = new CustomDisplaySpecs();
			copy.deviceDPI = this.deviceDPI;
			copy.isMobile = this.isMobile;
			copy.resolution = this.resolution;
			return copy;
		}

		[SerializeField]
		protected int deviceDPI;			// the device's DPI
		[SerializeField]
		protected bool isMobile;
		[SerializeField]
		protected Resolution resolution;
	}
}
