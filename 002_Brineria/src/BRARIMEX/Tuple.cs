/*
 * Factory methods build the BRARIMEX Tuple types with inferred type arguments, filling their item
 * fields through object initializers.
 */
namespace BRARIMEX
{
    public static class Tuple
    {
        public static Tuple<T1> Create<T1>(T1 item1)
        {
            return new Tuple<T1>() { item1 = item1 };
        }

        public static Tuple<T1, T2> Create<T1, T2>(T1 item1, T2 item2)
        {
            return new Tuple<T1, T2>() { item1 = item1, item2 = item2 };
        }
    }
}
