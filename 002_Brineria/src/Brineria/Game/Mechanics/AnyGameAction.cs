/*
 * Defines a game action whose fields live in a property collection keyed by strings, holding an
 * action type, a currency and construction IDs. Getters convert whatever is stored, and return a
 * fallback when a key is absent or does not convert.
 */
using System;
using System.Collections.Generic;

namespace Brineria.Game.Mechanics
{
	public class AnyGameAction
		: BaseGameAction
		, IConstructionAction
	{
		public AnyGameAction()
		{ }

		/// <summary>
		/// Throws ArgumentNullException for null and InvalidOperationException when the action-type
		/// key is missing.
		/// </summary>
		public AnyGameAction(IDictionary<string, object> dictionary)
		{
			if ( dictionary == null ) throw new ArgumentNullException("dictionary");
			if ( !dictionary.ContainsKey(GameActionMeta.ActionType) )
				throw new InvalidOperationException("Don't contain "+GameActionMeta.ActionType+"!");

			// The caller's dictionary instance itself is kept, not a copy.
			this.dictionary = dictionary;
			this[GameActionMeta.ActionType] = this[GameActionMeta.ActionType];
		}

		public AnyGameAction(GameActionType actionType)
		{
			this[GameActionMeta.ActionType] = actionType;
		}

		public static readonly string CURRENCY = "Currency";
		public static readonly string CONSTRUCTION_ID = "ConstructionID";
		public static readonly string CONSTRUCTION_BASE_ID = "ConstructionBaseID";

		public CurrencyType Currency
		{
			get { return AsEnum(this[CURRENCY], CurrencyType.None); }
			set { this[CURRENCY] = value; }
		}
		public int ConstructionID
		{
			// Absent or unconvertible values read as -1. A stored string "42" converts, using the
			// invariant culture, to 42.
			get { return AsValue(this[CONSTRUCTION_ID], -1); }
			set { this[CONSTRUCTION_ID] = value; }
		}
		public int ConstructionBaseID
		{
			get { return AsValue(this[CONSTRUCTION_BASE_ID], -1); }
			set { this[CONSTRUCTION_BASE_ID] = value; }
		}
	}
}
