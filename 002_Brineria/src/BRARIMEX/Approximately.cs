/*
 * Orders floats by delegating to BRARIMEXMath.ApproximatelyCompare with a fixed tolerance argument
 * of 1e-06; Default is one shared, stateless instance.
 */
using System.Collections.Generic;

namespace BRARIMEX
{

    //  Compare float with delta
    public sealed class Approximately : IComparer<float>
    {

        public Approximately() { }

        public static readonly Approximately Default = new Approximately();

        public int Compare(float x, float y)
        {
            return BRARIMEXMath.ApproximatelyCompare(x, y, 1e-06f);
        }

    }

}
