/*
 * Holds one bool, int, float or text value as raw bytes plus a type tag, the two fields Unity
 * serializes, and converts the bytes back on read. Text is also cached in a field that is not
 * serialized.
 */
using System;
using System.Text;

using UnityEngine;

namespace Brineria
{
	[Serializable]
	public struct UnityProperty
	{
		[SerializeField]
		private byte[] bytes;
		[SerializeField]
		private UnityPropertyType type;

		private string text;

		/// <summary>
		/// this() zeroes every field first, so SetValue runs on a fully assigned struct.
		/// </summary>
		public UnityProperty(object value):this()
		{
			SetValue(value);
		}

		public UnityProperty(byte[] bytes, UnityPropertyType type)
		{
			this.type = type;
			this.bytes = bytes;
			this.text = null;
		}

		public UnityPropertyType Type
		{
			get
			{
				return type;
			}
		}

		public object Value
		{
			get
			{
				return GetValue();
			}
			set
			{
				SetValue(value);
			}
		}

		public string GetText()
		{
			// The cache is used only while the type is Text; for other types the bytes are decoded
			// as ASCII, whatever they encode.
			if(text != null && type == UnityPropertyType.Text)
			{
				return text;
			}

			if(bytes == null)
			{
				return null;
			}

			text = Encoding.ASCII.GetString(bytes);
			return text;
		}

		public void SetText(string value)
		{
			this.text = value;
			type = UnityPropertyType.Text;
			// Encoding.ASCII turns characters outside ASCII into '?', so the stored bytes can
			// differ from the cached string that GetText returns.
			bytes = Encoding.ASCII.GetBytes(value);
		}

		/// <summary>
		/// BitConverter reads in machine byte order and expects the value at index 0: one byte for
		/// a bool, four for an int or a float.
		/// </summary>
		public bool GetBool()
		{
			return BitConverter.ToBoolean(bytes, 0);
		}

		public void SetBool(bool value)
		{
			type = UnityPropertyType.Bool;
			bytes = BitConverter.GetBytes(value);
		}

		public int GetInt32()
		{
			return BitConverter.ToInt32(bytes, 0);
		}

		public void SetInt32(int value)
		{
			type = UnityPropertyType.Int;
			bytes = BitConverter.GetBytes(value);
		}

		public float GetFloat()
		{
			return BitConverter.ToSingle(bytes, 0);
		}

		public void SetFloat(float value)
		{
			type = UnityPropertyType.Float;
			bytes = BitConverter.GetBytes(value);
		}

		public object GetValue()
		{
			switch(type)
			{
				case UnityPropertyType.None:
					return null;
				case UnityPropertyType.Bool:
					return GetBool();
				case UnityPropertyType.Int:
					return GetInt32();
				case UnityPropertyType.Float:
					return GetFloat();
				case UnityPropertyType.Text:
					return GetText();
				default:
					throw new NotImplementedException();
			}
		}

		public void SetValue(object value)
		{
			if(value == null)
			{
				Clear();
			}
			else if(value is bool)
			{
				SetBool((bool)value);
			}
			else if(value is int)
			{
				SetInt32((int)value);
			}
			else if(value is float)
			{
				SetFloat((float)value);
			}
			else
			{
				// Strings are not accepted here; text goes through SetText.
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// The cached text is not cleared, but GetText uses it only while the type is Text.
		/// </summary>
		public void Clear()
		{
			this.type = UnityPropertyType.None;
			this.bytes = null;
		}
	}
}
