/*
 * Reads one route value and compares it with each ';'-separated literal given at construction,
 * matching only if every comparison satisfies the chosen CompareType. Literals are parsed once
 * into text, long and float forms. At match time the value's primitive type picks a text, integer
 * or float comparison, and a DateTime value or a type that fits no literal form fails.
 */
using System;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.MVCS.Routing.Constraints
{
    public class CompareConstraint : IRouteConstraint
    {
        public enum CompareType
        {
            Less = 1,
            LessOrEquals = 2,
            Equals = 3,
            NotEquals = 4,
            GreterOrEquals = 5,
            Greater = 6,
        }

        protected struct CompareEntry
        {
            public string text;
            public float single;
            public long int64;
            public bool canUseFloat;
            public bool canUseInt64;

            /// <summary>
            /// Booleans are checked first: "true" becomes 1 and 1f, and "false" becomes 0 and 0f.
            /// Otherwise "3" parses as both long and float, "2.5" only as float, and "abc" as
            /// neither, which leaves only the text.
            /// </summary>
            public CompareEntry(string text)
            {
                this.text = text;
                if (bool.TryParse(text, out bool boolean))
                {
                    this.int64 = boolean ? 1 : 0;
                    this.single = boolean ? 1f : 0f;
                    this.canUseInt64 = this.canUseFloat = true;
                    return;
                }
                this.canUseInt64 = long.TryParse(text, out this.int64);
                this.canUseFloat = float.TryParse(text, out this.single);
            }
        }

        protected ArraySize<CompareEntry> compares;
        public readonly CompareType compareType;

        public CompareConstraint(string match, CompareType compareType)
        {
            this.compareType = compareType;
            // A null or empty match leaves compares unset.
            if (string.IsNullOrEmpty(match)) return;

            using (DynamicArray<TextPiece> builder = DynamicArray<TextPiece>.Lazy.Get())
            {
                new TextPiece(match).ParseCSV(';', builder);

                this.compares.size = builder.size;
                this.compares.array = new CompareEntry[builder.size];
                for (int i = 0; i < builder.size; i++)
                {
                    this.compares.array[i] = new CompareEntry(builder.array[i].ToString());
                }
            }
        }

        public bool Match(IRouter route, RouteKey key, IRouteValuesReadOnly values)
        {
			if (key.IsEmpty) throw new ArgumentNullException(nameof(key.value));
			if (route == null) throw new ArgumentNullException(nameof(route));
			if (values == null) throw new ArgumentNullException(nameof(values));

            // The value is used whatever Get returns, and its primitive type then chooses the
            // comparison for every entry.
            values.Get(key, out PackValue value);
            PackValueType type = value.GetPrimitiveType();
			for (int i = 0; i < compares.size; i++)
			{
				int compare;
				CompareEntry entry = compares.array[i];
				switch (type)
				{
					case PackValueType.Empty:
                        // An empty value compares as null, which CompareOrdinal orders before any
                        // non-null text, so Less succeeds against "5".
                        compare = string.CompareOrdinal(null, entry.text);
						break;

					case PackValueType.DateTime:
					{
						return false;
					}

					case PackValueType.Object:
					{
						if (!value.IsText) return false;
                        compare = string.CompareOrdinal(value.AsText(), entry.text);
						break;
					}

					default:
					{
						// For example, value 7 against entry "10" gives a negative CompareTo
						// result. An integer value against "2.5" reaches the float branch only if
						// value.IsFractional is true.
						if (entry.canUseInt64 && value.IsInt)
						{
                            compare = value.AsInt64().CompareTo(entry.int64);
						}
						else if (entry.canUseFloat && value.IsFractional)
						{
                            compare = value.AsFloat().CompareTo(entry.single);
						}
						else
						{
							return false;
						}

						break;
					}
				}

				// Every entry must pass. With Greater and match "3;10", value 7 passes against 3
				// but fails against 10, so Match returns false.
				if (!Match(compare)) return false;
			}
			return true;
        }

        private bool Match(int compare)
        {
            switch (compareType)
            {
                case CompareType.Less: return compare < 0;
                case CompareType.LessOrEquals: return compare <= 0;
                case CompareType.Equals: return compare == 0;
                case CompareType.NotEquals: return compare != 0;
                case CompareType.GreterOrEquals: return compare >= 0;
                case CompareType.Greater: return compare > 0;
            }
            // Any CompareType outside the six members makes every comparison fail.
            return false;
        }
    }
}
