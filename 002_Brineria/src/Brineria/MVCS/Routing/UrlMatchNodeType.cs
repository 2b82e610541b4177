/*
 * URL match node kinds, numbered 1 to 5: literal, constrained and plain parameters, then
 * constrained and plain catch-alls.
 */
using System;

using Brineria;

using BRARIMEX;



using NameKey32 = BRARIMEX.NameKey32;

using Char = System.Char;

namespace Brineria.MVCS.Routing
{
    public enum UrlMatchNodeType
    {
        Literal = 1,

        ConstrainedParameter = 2,

        Parameter = 3,

        ConstrainedCatchAll = 4,

        CatchAll = 5,
    }
}
