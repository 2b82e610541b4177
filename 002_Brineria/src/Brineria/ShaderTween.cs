/*
 * Blends chosen material properties between stored 'from' and 'to' values using one normalized
 * value from 0 to 1. Each ColorShaderField and FloatShaderField holds a property name and its two
 * end values. ReadFromValues and ReadToValues copy the material's current values into those ends
 * and mark the entries active. WriteValues then sets every active entry from the blend, and
 * UpdateTime, also run by OnValidate on inspector edits, stores the new value and writes it.
 */
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria
{
    public class ShaderTween : MonoBehaviour
    {
		public ColorShaderField[] colorFields;
		public FloatShaderField[] floatFields;
		public Material material;

		[Range(0.0f, 1.0f)]
		public float normilizedValue;

        protected void OnValidate() {
			UpdateTime (normilizedValue);
		}

		protected virtual void Start() {
			Renderer renderer = this.TryComponent<Renderer>();
			// Renderer.material returns the renderer's own material instance, so the tween changes
			// this object only and not the shared asset.
			if(material == null && renderer != null) material = renderer.material;
		}

		public void UpdateTime(float time) {
			// With no material, the value is not stored either, so normilizedValue keeps its
			// previous value.
			if(material == null) return;

			normilizedValue = time;
			WriteValues ();
		}

		public void WriteValues() {
			if(material == null) return;

			if(colorFields != null) {
				int index = 0, count = colorFields.Length;
				for(; index < count; index += 1) {
					colorFields[index].Write(material, normilizedValue);
				}
			}

			if(floatFields != null) {
				int index = 0, count = floatFields.Length;
				for(; index < count; index += 1) {
					floatFields[index].Write(material, normilizedValue);
				}
			}
		}

		[ContextMenu("Read 'from' values")]
		public virtual void ReadFromValues ()
		{
			if(material == null) return;
			
			if(colorFields != null) {
				int index = 0, count = colorFields.Length;
				for(; index < count; index += 1) {
					// Indexing the array calls the struct method on the stored element itself;
					// ReadFrom and ReadTo change it in place, and a copy taken into a local
					// variable would lose those changes.
					colorFields[index].ReadFrom(material);
				}
			}
			
			if(floatFields != null) {
				int index = 0, count = floatFields.Length;
				for(; index < count; index += 1) {
					floatFields[index].ReadFrom(material);
				}
			}
		}
		
		[ContextMenu("Read 'to' values")]
		public virtual void ReadToValues ()
		{
			if(material == null) return;
			
			if(colorFields != null) {
				int index = 0, count = colorFields.Length;
				for(; index < count; index += 1) {
					colorFields[index].ReadTo(material);
				}
			}
			
			if(floatFields != null) {
				int index = 0, count = floatFields.Length;
				for(; index < count; index += 1) {
					floatFields[index].ReadTo(material);
				}
			}
		}
    }

	[System.Serializable]
	public struct ColorShaderField {
		public bool Active;
		public string Name;
		public Color To;
		public Color From;
		
		/// <summary>
		/// From starts equal to To and Active starts false, so a new entry writes nothing until one
		/// of its ends is read from a material.
		/// </summary>
		public ColorShaderField(string name, Color to) {
			Name = name;
			To = to;
			From = to;
			Active = false;
		}
		
		public void Write(Material material, float time) {
			// Color.Lerp clamps time to 0..1; from black to white, a time of 0.25 gives (0.25,
			// 0.25, 0.25, 1).
			if(Active) material.SetColor(Name, Color.Lerp(From, To, time));
		}

		public void ReadFrom (Material material)
		{
			Active = true;
			From = material.GetColor(Name);
		}
		
		public void ReadTo (Material material)
		{
			Active = true;
			To = material.GetColor(Name);
		}
	}
	
	[System.Serializable]
	public struct FloatShaderField {
		public bool Active;
		public string Name;
		public float To;
		public float From;
		
		public FloatShaderField(string name, float to) {
			Name = name;
			To = to;
			From = to;
			Active = false;
		}
		
		public void Write(Material material, float time) {
			if(Active) material.SetFloat(Name, BRARIMEX.BRARIMEXMath.Lerp(From, To, time));
		}

		public void ReadFrom (Material material)
		{
			Active = true;
			From = material.GetFloat(Name);
		}
		
		public void ReadTo (Material material)
		{
			Active = true;
			To = material.GetFloat(Name);
		}
	}
}
