/*
 * Maps a DPI value to one of six serializable scale factors, using UIScale.GetScaleType to pick
 * the density bucket.
 */
using System;

namespace BRARIMEX.UI
{
    /// <summary>
    /// Scale values for each resolution type. 
    /// </summary>
    [Serializable]
    public class ResolutionOptions
    {
        public float LDPI   = 0.75f;
        public float MDPI   = 1f;
        public float HDPI   = 1.5f;
        public float XHDPI  = 2;
        public float XXHDPI = 3;
        public float XXXHDPI = 4;

        /// <summary>
        /// Uses the platform's reference DPI. On mobile, 300 dpi falls in HDPI (from 240 up to 320)
        /// and returns 1.5 by default. Any other bucket value returns 1.
        /// </summary>
        public float GetScale(float deviceDPI)
        {
            ResolutionScale scaleType = UIScale.GetScaleType(deviceDPI);
            switch (scaleType)
            {
                case ResolutionScale.LDPI: 
                    return this.LDPI;
                case ResolutionScale.MDPI: 
                    return this.MDPI;
                case ResolutionScale.HDPI: 
                    return this.HDPI;
                case ResolutionScale.XHDPI: 
                    return this.XHDPI;
                case ResolutionScale.XXHDPI: 
                    return this.XXHDPI;
                case ResolutionScale.XXXHDPI: 
                    return this.XXXHDPI;
                
                default: return 1.0f;
            }
        }
    }
}
