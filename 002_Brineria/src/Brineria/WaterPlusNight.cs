/*
 * A NightShaderTween with a context-menu command that fills both field arrays with a preset list
 * of water shader properties.
 */
using UnityEngine;

namespace Brineria
{
    public class WaterPlusNight : NightShaderTween
    {
		[ContextMenu("GenerateWaterFields")]
		public void GenerateWaterFields() {
			// Replaces any existing entries. Each preset has From equal to To and is inactive, so
			// nothing is written until Read 'from' or Read 'to' runs. Each of those activates
			// every entry and replaces one end with the material's value, leaving the other end at
			// the preset.
			colorFields = new ColorShaderField[] {
				new ColorShaderField("_ShallowWaterTint", new Color(0.07450981f, 0.12941177f, 0.16078432f)),
				new ColorShaderField("_DeepWaterTint", new Color(0.03137255f, 0.08627451f, 0.1764706f))
			};
			floatFields = new FloatShaderField[] {
				new FloatShaderField("_Reflectivity", 0.2242f),
				new FloatShaderField("_Refractivity", 1),
				new FloatShaderField("_WaterAttenuation", 1.536f),
				new FloatShaderField("_Shininess", 2.84f),
				new FloatShaderField("_Gloss", 0),
				new FloatShaderField("_Fresnel0", 0.05f),
				new FloatShaderField("_EdgeFoamStrength", 1.16f),
				new FloatShaderField("_CausticsStrength", 0.098f),
				new FloatShaderField("_CausticsScale", 200),
				new FloatShaderField("_normalStrength", 2.02f),
				new FloatShaderField("_refractionsWetness", 0.4f)
			};
		}

		[ContextMenu("Read 'from' values")]
		public override void ReadFromValues ()
		{
			base.ReadFromValues ();
		}
		
		[ContextMenu("Read 'to' values")]
		public override void ReadToValues ()
		{
			base.ReadToValues ();
		}
    }
}
