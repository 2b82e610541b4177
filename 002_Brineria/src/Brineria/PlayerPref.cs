/*
 * Base for one preference stored under a fixed key in Unity PlayerPrefs. SetPrefsValue picks the
 * PlayerPrefs setter that can hold a PackValue's primitive type.
 */
using System;
using BRARIMEX.Runtime.Serialization;

namespace Brineria
{

	public abstract class PlayerPref
	{
		protected readonly string key;

		public bool autosave = true;
		public bool useCache = true;
		
		protected PlayerPref(string key)
		{
			this.key = key;
		}
		
		protected void SetPrefsValue(PackValue value)
		{
			switch (value.GetPrimitiveType())
			{
				// Bool, UInt8, Char and Int32 fit into PlayerPrefs' int storage.
				case PackValueType.Bool:
				case PackValueType.UInt8:
				case PackValueType.Char:
				case PackValueType.Int32:
					UnityEngine.PlayerPrefs.SetInt(key, value.AsInt32());
					break;

				// UInt32, Int64, UInt64 and Double can exceed int or float, so they are stored as
				// text.
				case PackValueType.UInt32:
				case PackValueType.Int64:
				case PackValueType.UInt64:
				case PackValueType.Double:
					UnityEngine.PlayerPrefs.SetString(key, value.AsText());
					break;

				case PackValueType.Single:
					UnityEngine.PlayerPrefs.SetFloat(key, value.AsFloat());
					break;

				// The only object accepted is a string. Any other object, like any unlisted type,
				// throws ArgumentOutOfRangeException.
				case PackValueType.Object:
					if (value.reference is string)
						UnityEngine.PlayerPrefs.SetString(key, value.reference as string);
					else
						throw new System.ArgumentOutOfRangeException("value", value, "Can't value of provided type PlayerPrefs!");
					break;

				default:
					throw new System.ArgumentOutOfRangeException("value", value, "Can't value of provided type PlayerPrefs!");
			}
		}
	}
	
}
