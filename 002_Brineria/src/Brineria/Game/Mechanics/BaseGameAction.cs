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
