using System.Text;
using BRARIMEX.Collections;

namespace Brineria.Game.Mechanics
{
	/// <summary>
	/// Action whose fields all live in the property dictionary under string keys; ActionType is
	/// just one of those keys.
	/// </summary>
	public abstract class BaseGameAction
		: PropertyCollection
		, IGameAction
	{
		protected BaseGameAction()
		{ }

		public GameActionType ActionType
		{
			// A missing or unreadable value reads as GameActionType.Unknown.
			get { return AsEnum(this[ACTION_TYPE], GameActionType.Unknown); }
			set { this[ACTION_TYPE] = value; }
		}

		public static readonly string ACTION_TYPE = "ActionType";

		/// <summary>
		/// Reads a stored value as an enum: the enum itself, its name or its number; anything else,
		/// or nothing, reads as defaultValue.
		/// </summary>
		protected static T AsEnum<T>(object value, T defaultValue) where T : struct
		{
			if (value is T) return (T)value;
			var text = value as string;
			if (text != null)
			{
				T parsed;
				return System.Enum.TryParse(text, true, out parsed) ? parsed : defaultValue;
			}
			if (value is System.IConvertible && !(value is bool))
			{
				try { return (T)System.Enum.ToObject(typeof(T), System.Convert.ToInt64(value)); }
				catch (System.Exception) { return defaultValue; }
			}
			return defaultValue;
		}

		/// <summary>
		/// Reads a stored value as T, converting numbers and text; what does not convert, or
		/// nothing, reads as defaultValue.
		/// </summary>
		protected static T AsValue<T>(object value, T defaultValue)
		{
			if (value is T) return (T)value;
			if (value == null) return defaultValue;
			try { return (T)System.Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture); }
			catch (System.Exception) { return defaultValue; }
		}

		public override string ToString()
		{
			var s = new StringBuilder();
			s.AppendLine("ActionType: " + ActionType);
			if ( dictionary != null )
			{
				foreach ( var pair in dictionary )
				{
					// ActionType is printed first, so it is skipped here to avoid listing it
					// twice.
					if ( pair.Key == ACTION_TYPE ) continue;
					s.AppendLine(pair.Key + ": " + pair.Value);
				}
			}
			return s.ToString();
		}
	}
}
