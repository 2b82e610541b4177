/*
 * Stores a city's people, ecology and electricity amounts as one value type, with per-type access,
 * filtering and arithmetic. GetValue and SetValue map a CityResourceType to its field. The nested
 * Enumerator walks the types in the fixed order People, Electricity, Ecology, and Only and
 * ToString are built on it. Accumulate splits a value into gains and losses kept as separate
 * running totals.
 */
using System;
using System.Text;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game
{
    public struct CityResources : IEquatable<CityResources>
    {
	    public static readonly NameKey32 PeopleProperty = "People";
	    public static readonly NameKey32 EcologyProperty = "Ecology";
	    public static readonly NameKey32 ElectricityProperty = "Electricity";

	    public int people;
	    public int ecology;
	    public int electricity;

	    public static CityResources Create(CityResourceType type, int value)
	    {
		    var cityResources = new CityResources();
		    cityResources.SetValue(type, value);
		    return cityResources;
	    }

	    /// <summary>
	    /// Positive parts add to positive; zero or negative parts are subtracted from negative, so
	    /// negative holds magnitudes. Example: people -3 adds 3 to negative.people, and people 4
	    /// adds 4 to positive.people.
	    /// </summary>
	    public static void Accumulate(CityResources value,
		    ref CityResources positive,
		    ref CityResources negative)
	    {
		    if (value.people > 0)
		    {
			    positive.people += value.people;
		    }
		    else
		    {
			    negative.people -= value.people;
		    }

		    if (value.ecology > 0)
		    {
			    positive.ecology += value.ecology;
		    }
		    else
		    {
			    negative.ecology -= value.ecology;
		    }

		    if (value.electricity > 0)
		    {
			    positive.electricity += value.electricity;
		    }
		    else
		    {
			    negative.electricity -= value.electricity;
		    }
		}

	    /// <summary>
	    /// IsEmpty and HasValue are always opposite.
	    /// </summary>
	    public bool IsEmpty => people == 0 && ecology == 0 && electricity == 0;

	    public bool HasValue => people != 0 || ecology != 0 || electricity != 0;

	    /// <summary>
	    /// Keeps only the gains and zeroes the rest; Negative keeps the losses with their minus
	    /// sign, unlike the magnitudes Accumulate builds.
	    /// </summary>
	    public CityResources Positive => new CityResources
	    {
		    people = people > 0 ? people : 0,
		    ecology = ecology > 0 ? ecology : 0,
		    electricity = electricity > 0 ? electricity : 0
	    };
	    
	    public CityResources Negative => new CityResources
	    {
		    people = people < 0 ? people : 0,
		    ecology = ecology < 0 ? ecology : 0,
		    electricity = electricity < 0 ? electricity : 0
	    };

	    /// <summary>
	    /// A struct enumerator usable by foreach through GetEnumerator; after the last type it
	    /// resets key to None and value to 0.
	    /// </summary>
	    public struct Enumerator
	    {
		    public static readonly int MaxResourceTypeCount;

		    public static readonly CityResourceType[] ResourceTypes = new[]
		    {
			    CityResourceType.People,
			    CityResourceType.Electricity,
			    CityResourceType.Ecology
		    };

		    static Enumerator()
		    {
			    MaxResourceTypeCount = ResourceTypes.Length;
		    }

		    private int index;
		    private CityResources instance;
		    public CityResourceType key;
		    public int value;

		    public Enumerator(CityResources instnace)
		    {
			    instance = instnace;
			    key = CityResourceType.None;
			    value = 0;
			    // Starting at -1 makes the first MoveNext land on index 0.
			    index = -1;
		    }

		    public KeyValue<CityResourceType, int> Current => new KeyValue<CityResourceType, int>(key, value);

		    public bool MoveNext()
		    {
			    if (++index < MaxResourceTypeCount)
			    {
				    key = ResourceTypes[index];
				    value = instance.GetValue(key);
				    return true;
			    }
			    key = CityResourceType.None;
			    value = 0;
			    return false;
		    }
	    }

        /// <summary>
        /// None reads as 0; a value outside the enum throws ArgumentOutOfRangeException.
        /// </summary>
        public int GetValue(CityResourceType resourceType)
        {
			switch (resourceType)
			{
				case CityResourceType.None:
					return 0;
				case CityResourceType.People:
					return people;
				case CityResourceType.Electricity:
					return electricity;
				case CityResourceType.Ecology:
					return ecology;
				default:
					throw new ArgumentOutOfRangeException(nameof(resourceType), resourceType.ToString());
			}
        }
        
        /// <summary>
        /// Returns true only when the field actually changed; None is ignored and returns false,
        /// and an unknown type throws.
        /// </summary>
        public bool SetValue(CityResourceType resourceType, int value)
        {
			switch (resourceType)
			{
				case CityResourceType.None:
					return false;
				case CityResourceType.People:
					if (people == value)
					{
						return false;
					}
					people = value;
					return true;
				case CityResourceType.Electricity:
					if (electricity == value)
					{
						return false;
					}
					electricity = value;
					return true;
				case CityResourceType.Ecology:
					if (ecology == value)
					{
						return false;
					}
					ecology = value;
					return true;
				default:
					throw new ArgumentOutOfRangeException(nameof(resourceType), resourceType.ToString());
			}
        }

        public bool SetValue(KeyValue<CityResourceType, int> keyValue)
        {
			return SetValue(keyValue.key, keyValue.value);
        }
        
	    /// <summary>
	    /// Builds a new value holding only the fields whose type and amount pass match, with the
	    /// others left at 0.
	    /// </summary>
	    public CityResources Only(Predicate<KeyValue<CityResourceType, int>> match)
	    {
		    var result = new CityResources();

		    var enumerator = new Enumerator(this);
		    while (enumerator.MoveNext())
		    {
			    if (match(new KeyValue<CityResourceType, int>(enumerator.key, enumerator.value)))
			    {
				    result.SetValue(enumerator.key, enumerator.value);
			    }
		    }

		    return result;
	    }
        
        public bool Equals(CityResources other)
        {
	        return people == other.people && ecology == other.ecology && electricity == other.electricity;
        }

        /// <summary>
        /// Produces text such as People: 5 Electricity: 0 Ecology: -2 with a trailing space, using
        /// a pooled builder.
        /// </summary>
        public override string ToString()
        {
			StringBuilder sb = StringBuilderPool.Lazy.Get();

			var enumerator = new Enumerator(this);
			while (enumerator.MoveNext())
			{
				sb.Append(enumerator.key);
				sb.Append(": ");
				sb.Append(enumerator.value);
				sb.Append(' ');
			}

			return StringBuilderPool.Lazy.GetTextBeforeReturn(sb);
        }
        
        public Enumerator GetEnumerator()
        {
	        return new Enumerator(this);
        }
        
        /// <summary>
        /// x and y arrive as copies, so the operands passed in are left unchanged; both operators
        /// work field by field.
        /// </summary>
        public static CityResources operator +(CityResources x, CityResources y)
        {
	        x.people += y.people;
	        x.ecology += y.ecology;
	        x.electricity += y.electricity;
	        return x;
        }
        public static CityResources operator -(CityResources x, CityResources y)
        {
	        x.people -= y.people;
	        x.ecology -= y.ecology;
	        x.electricity -= y.electricity;
	        return x;
        }
	}
}
