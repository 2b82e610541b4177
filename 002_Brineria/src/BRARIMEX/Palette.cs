/*
 * Builds Unity Color values from packed 32-bit integers and offers a table of named colours built
 * that way. ARGB and RGBA both load the integer into a small explicit-layout struct, which exposes
 * its four bytes as separate fields without any shifting or masking. Each byte is then divided by
 * 255 to give a channel from 0 to 1. The two methods differ only in which byte goes to alpha. The
 * named colours are static readonly fields, each filled once by ARGB when the class is
 * initialised. The A extension method returns a copy of a colour with its alpha replaced.
 */
using UnityEngine;
using System.Runtime.InteropServices;

namespace BRARIMEX
{
    public static class Palette
    {
        /// <summary>
        /// Reads the most significant byte as alpha and the next three as red, green and blue. For
        /// example, 0x80FF0000 gives a = 128/255 (about 0.502), r = 1, g = 0 and b = 0.
        /// </summary>
        public static Color ARGB(uint argb)
        {
            // Inside Palette the name UInt32 resolves to the nested struct below, not to
            // System.UInt32, so this line splits the value into bytes.
            UInt32      a = new UInt32(argb);
            return new Color((float) a.byte2 / 255.0f, (float) a.byte3 / 255.0f, (float) a.byte4 / 255.0f, (float) a.byte1 / 255.0f);    
        }

        /// <summary>
        /// Reads the most significant byte as red, then green, blue, and finally the lowest byte as
        /// alpha. For example, 0xFF000080 gives r = 1, g = 0, b = 0 and a = 128/255. The same
        /// number passed to ARGB would instead give a = 1 and b = 128/255.
        /// </summary>
        public static Color RGBA(uint rgba)
        {
            UInt32      a = new UInt32(rgba);
            return new Color((float) a.byte1 / 255.0f, (float) a.byte2 / 255.0f, (float) a.byte3 / 255.0f, (float) a.byte4 / 255.0f);    
        }    

        /// <summary>
        /// Explicit layout places every field at a fixed byte offset, so the uint and the four
        /// bytes share the same four bytes of storage. Writing uint32 therefore fills all four byte
        /// fields at once.
        /// </summary>
        [StructLayout (LayoutKind.Explicit)]
        struct UInt32
        {
            [FieldOffset (0)] public readonly uint  uint32;
            /// <summary>
            /// The byte mapping assumes little-endian memory, where offset 0 holds the lowest-order
            /// byte. byte1 at offset 3 is therefore the highest-order byte and byte4 at offset 0
            /// the lowest, so byte1 through byte4 read the number left to right as written in hex.
            /// For 0x11223344 this gives byte1 = 0x11, byte2 = 0x22, byte3 = 0x33 and byte4 = 0x44.
            /// </summary>
            [FieldOffset (3)] public readonly byte  byte1;
            [FieldOffset (2)] public readonly byte  byte2;
            [FieldOffset (1)] public readonly byte  byte3;
            [FieldOffset (0)] public readonly byte  byte4;

            /// <summary>
            /// Only the overlapping uint is assigned. The readonly byte fields get their values
            /// from it, because they share its storage.
            /// </summary>
            public UInt32(uint uint32)
            {
                this.uint32 = uint32;
            }
        }

        #region PaletteData

        /// <summary>
        /// Every entry below except Transparent has 0xFF as its high byte, so ARGB gives those
        /// colours an alpha of exactly 1. Because ARGB is a static method that reads no other
        /// field, the order of these initialisers does not matter.
        /// </summary>
        public static readonly Color    AliceBlue       = Palette.ARGB(0xFFF0F8FF);
        public static readonly Color    AntiqueWhite    = Palette.ARGB(0xFFFAEBD7);
        public static readonly Color    Aqua            = Palette.ARGB(0xFF00FFFF);
        public static readonly Color    Aquamarine      = Palette.ARGB(0xFF7FFFD4);
        public static readonly Color    Azure           = Palette.ARGB(0xFFF0FFFF);
        public static readonly Color    Beige           = Palette.ARGB(0xFFF5F5DC);
        public static readonly Color    Bisque          = Palette.ARGB(0xFFFFE4C4);
        public static readonly Color    Black           = Palette.ARGB(0xFF000000);
        public static readonly Color    BlanchedAlmond  = Palette.ARGB(0xFFFFEBCD);
        public static readonly Color    Blue            = Palette.ARGB(0xFF0000FF);
        public static readonly Color    BlueViolet      = Palette.ARGB(0xFF8A2BE2);
        public static readonly Color    Brown           = Palette.ARGB(0xFFA52A2A);
        public static readonly Color    BurlyWood       = Palette.ARGB(0xFFDEB887);
        public static readonly Color    CadetBlue       = Palette.ARGB(0xFF5F9EA0);
        public static readonly Color    Chartreuse      = Palette.ARGB(0xFF7FFF00);
        public static readonly Color    Chocolate       = Palette.ARGB(0xFFD2691E);
        public static readonly Color    Coral           = Palette.ARGB(0xFFFF7F50);
        public static readonly Color    CornflowerBlue  = Palette.ARGB(0xFF6495ED);
        public static readonly Color    Cornsilk        = Palette.ARGB(0xFFFFF8DC);
        public static readonly Color    Crimson         = Palette.ARGB(0xFFDC143C);
        /// <summary>
        /// Cyan holds the same value as Aqua above, so the two fields compare equal.
        /// </summary>
        public static readonly Color    Cyan            = Palette.ARGB(0xFF00FFFF);
        public static readonly Color    DarkBlue        = Palette.ARGB(0xFF00008B);
        public static readonly Color    DarkCyan        = Palette.ARGB(0xFF008B8B);
        public static readonly Color    DarkGoldenrod   = Palette.ARGB(0xFFB8860B);
        public static readonly Color    DarkGray        = Palette.ARGB(0xFFA9A9A9);
        public static readonly Color    DarkGreen       = Palette.ARGB(0xFF006400);
        public static readonly Color    DarkKhaki       = Palette.ARGB(0xFFBDB76B);
        public static readonly Color    DarkMagenta     = Palette.ARGB(0xFF8B008B);
        public static readonly Color    DarkOliveGreen  = Palette.ARGB(0xFF556B2F);
        public static readonly Color    DarkOrange      = Palette.ARGB(0xFFFF8C00);
        public static readonly Color    DarkOrchid      = Palette.ARGB(0xFF9932CC);
        public static readonly Color    DarkRed         = Palette.ARGB(0xFF8B0000);
        public static readonly Color    DarkSalmon      = Palette.ARGB(0xFFE9967A);
        public static readonly Color    DarkSeaGreen    = Palette.ARGB(0xFF8FBC8F);
        public static readonly Color    DarkSlateBlue   = Palette.ARGB(0xFF483D8B);
        public static readonly Color    DarkSlateGray   = Palette.ARGB(0xFF2F4F4F);
        public static readonly Color    DarkTurquoise   = Palette.ARGB(0xFF00CED1);
        public static readonly Color    DarkViolet      = Palette.ARGB(0xFF9400D3);
        public static readonly Color    DeepPink        = Palette.ARGB(0xFFFF1493);
        public static readonly Color    DeepSkyBlue     = Palette.ARGB(0xFF00BFFF);
        public static readonly Color    DimGray         = Palette.ARGB(0xFF696969);
        public static readonly Color    DodgerBlue      = Palette.ARGB(0xFF1E90FF);
        public static readonly Color    Firebrick       = Palette.ARGB(0xFFB22222);
        public static readonly Color    FloralWhite     = Palette.ARGB(0xFFFFFAF0);
        public static readonly Color    ForestGreen     = Palette.ARGB(0xFF228B22);
        public static readonly Color    Fuchsia         = Palette.ARGB(0xFFFF00FF);
        public static readonly Color    Gainsboro       = Palette.ARGB(0xFFDCDCDC);
        public static readonly Color    GhostWhite      = Palette.ARGB(0xFFF8F8FF);
        public static readonly Color    Gold            = Palette.ARGB(0xFFFFD700);
        public static readonly Color    Goldenrod       = Palette.ARGB(0xFFDAA520);
        public static readonly Color    Gray            = Palette.ARGB(0xFF808080);
        public static readonly Color    Green           = Palette.ARGB(0xFF008000);
        public static readonly Color    GreenYellow     = Palette.ARGB(0xFFADFF2F);
        public static readonly Color    Honeydew        = Palette.ARGB(0xFFF0FFF0);
        public static readonly Color    HotPink         = Palette.ARGB(0xFFFF69B4);
        public static readonly Color    IndianRed       = Palette.ARGB(0xFFCD5C5C);
        public static readonly Color    Indigo          = Palette.ARGB(0xFF4B0082);
        public static readonly Color    Ivory           = Palette.ARGB(0xFFFFFFF0);
        public static readonly Color    Khaki           = Palette.ARGB(0xFFF0E68C);
        public static readonly Color    Lavender        = Palette.ARGB(0xFFE6E6FA);
        public static readonly Color    LavenderBlush   = Palette.ARGB(0xFFFFF0F5);
        public static readonly Color    LawnGreen       = Palette.ARGB(0xFF7CFC00);
        public static readonly Color    LemonChiffon    = Palette.ARGB(0xFFFFFACD);
        public static readonly Color    LightBlue       = Palette.ARGB(0xFFADD8E6);
        public static readonly Color    LightCoral      = Palette.ARGB(0xFFF08080);
        public static readonly Color    LightCyan       = Palette.ARGB(0xFFE0FFFF);
        public static readonly Color    LightGoldenrodYellow            = Palette.ARGB(0xFFFAFAD2);
        public static readonly Color    LightGray       = Palette.ARGB(0xFFD3D3D3);
        public static readonly Color    LightGreen      = Palette.ARGB(0xFF90EE90);
        public static readonly Color    LightPink       = Palette.ARGB(0xFFFFB6C1);
        public static readonly Color    LightSalmon     = Palette.ARGB(0xFFFFA07A);
        public static readonly Color    LightSeaGreen   = Palette.ARGB(0xFF20B2AA);
        public static readonly Color    LightSkyBlue    = Palette.ARGB(0xFF87CEFA);
        public static readonly Color    LightSlateGray  = Palette.ARGB(0xFF778899);
        public static readonly Color    LightSteelBlue  = Palette.ARGB(0xFFB0C4DE);
        public static readonly Color    LightYellow     = Palette.ARGB(0xFFFFFFE0);
        public static readonly Color    Lime            = Palette.ARGB(0xFF00FF00);
        public static readonly Color    LimeGreen       = Palette.ARGB(0xFF32CD32);
        public static readonly Color    Linen           = Palette.ARGB(0xFFFAF0E6);
        /// <summary>
        /// Magenta holds the same value as Fuchsia, so the two fields compare equal.
        /// </summary>
        public static readonly Color    Magenta         = Palette.ARGB(0xFFFF00FF);
        public static readonly Color    Maroon          = Palette.ARGB(0xFF800000);
        public static readonly Color    MediumAquamarine            = Palette.ARGB(0xFF66CDAA);
        public static readonly Color    MediumBlue      = Palette.ARGB(0xFF0000CD);
        public static readonly Color    MediumOrchid    = Palette.ARGB(0xFFBA55D3);
        public static readonly Color    MediumPurple    = Palette.ARGB(0xFF9370DB);
        public static readonly Color    MediumSeaGreen  = Palette.ARGB(0xFF3CB371);
        public static readonly Color    MediumSlateBlue = Palette.ARGB(0xFF7B68EE);
        public static readonly Color    MediumSpringGreen           = Palette.ARGB(0xFF00FA9A);
        public static readonly Color    MediumTurquoise = Palette.ARGB(0xFF48D1CC);
        public static readonly Color    MediumVioletRed = Palette.ARGB(0xFFC71585);
        public static readonly Color    MidnightBlue    = Palette.ARGB(0xFF191970);
        public static readonly Color    MintCream       = Palette.ARGB(0xFFF5FFFA);
        public static readonly Color    MistyRose       = Palette.ARGB(0xFFFFE4E1);
        public static readonly Color    Moccasin        = Palette.ARGB(0xFFFFE4B5);
        public static readonly Color    NavajoWhite     = Palette.ARGB(0xFFFFDEAD);
        public static readonly Color    Navy            = Palette.ARGB(0xFF000080);
        public static readonly Color    OldLace         = Palette.ARGB(0xFFFDF5E6);
        public static readonly Color    Olive           = Palette.ARGB(0xFF808000);
        public static readonly Color    OliveDrab       = Palette.ARGB(0xFF6B8E23);
        public static readonly Color    Orange          = Palette.ARGB(0xFFFFA500);
        public static readonly Color    OrangeRed       = Palette.ARGB(0xFFFF4500);
        public static readonly Color    Orchid          = Palette.ARGB(0xFFDA70D6);
        public static readonly Color    PaleGoldenrod   = Palette.ARGB(0xFFEEE8AA);
        public static readonly Color    PaleGreen       = Palette.ARGB(0xFF98FB98);
        public static readonly Color    PaleTurquoise   = Palette.ARGB(0xFFAFEEEE);
        public static readonly Color    PaleVioletRed   = Palette.ARGB(0xFFDB7093);
        public static readonly Color    PapayaWhip      = Palette.ARGB(0xFFFFEFD5);
        public static readonly Color    PeachPuff       = Palette.ARGB(0xFFFFDAB9);
        public static readonly Color    Peru            = Palette.ARGB(0xFFCD853F);
        public static readonly Color    Pink            = Palette.ARGB(0xFFFFC0CB);
        public static readonly Color    Plum            = Palette.ARGB(0xFFDDA0DD);
        public static readonly Color    PowderBlue      = Palette.ARGB(0xFFB0E0E6);
        public static readonly Color    Purple          = Palette.ARGB(0xFF800080);
        public static readonly Color    Red             = Palette.ARGB(0xFFFF0000);
        public static readonly Color    RosyBrown       = Palette.ARGB(0xFFBC8F8F);
        public static readonly Color    RoyalBlue       = Palette.ARGB(0xFF4169E1);
        public static readonly Color    SaddleBrown     = Palette.ARGB(0xFF8B4513);
        public static readonly Color    Salmon          = Palette.ARGB(0xFFFA8072);
        public static readonly Color    SandyBrown      = Palette.ARGB(0xFFF4A460);
        public static readonly Color    SeaGreen        = Palette.ARGB(0xFF2E8B57);
        public static readonly Color    SeaShell        = Palette.ARGB(0xFFFFF5EE);
        public static readonly Color    Sienna          = Palette.ARGB(0xFFA0522D);
        public static readonly Color    Silver          = Palette.ARGB(0xFFC0C0C0);
        public static readonly Color    SkyBlue         = Palette.ARGB(0xFF87CEEB);
        public static readonly Color    SlateBlue       = Palette.ARGB(0xFF6A5ACD);
        public static readonly Color    SlateGray       = Palette.ARGB(0xFF708090);
        public static readonly Color    Snow            = Palette.ARGB(0xFFFFFAFA);
        public static readonly Color    SpringGreen     = Palette.ARGB(0xFF00FF7F);
        public static readonly Color    SteelBlue       = Palette.ARGB(0xFF4682B4);
        public static readonly Color    Tan             = Palette.ARGB(0xFFD2B48C);
        public static readonly Color    Teal            = Palette.ARGB(0xFF008080);
        public static readonly Color    Thistle         = Palette.ARGB(0xFFD8BFD8);
        public static readonly Color    Tomato          = Palette.ARGB(0xFFFF6347);
        /// <summary>
        /// The high byte is 0x00, so alpha is 0 while red, green and blue are all 1.
        /// </summary>
        public static readonly Color    Transparent     = Palette.ARGB(0x00FFFFFF);
        public static readonly Color    Turquoise       = Palette.ARGB(0xFF40E0D0);
        public static readonly Color    Violet          = Palette.ARGB(0xFFEE82EE);
        public static readonly Color    Wheat           = Palette.ARGB(0xFFF5DEB3);
        public static readonly Color    White           = Palette.ARGB(0xFFFFFFFF);
        public static readonly Color    WhiteSmoke      = Palette.ARGB(0xFFF5F5F5);
        public static readonly Color    Yellow          = Palette.ARGB(0xFFFFFF00);
        public static readonly Color    YellowGreen     = Palette.ARGB(0xFF9ACD32);

        #endregion

        /// <summary>
        /// Color is a struct, so the parameter is a copy. Setting its alpha leaves the caller's
        /// value unchanged, and only the returned colour carries the new alpha. For example,
        /// Palette.Red.A(0.5f) gives r = 1, g = 0, b = 0, a = 0.5, while Palette.Red keeps alpha 1.
        /// The value is stored as given, with no clamping to the 0 to 1 range.
        /// </summary>
        public static Color A(this Color color, float a)    { color.a = a; return color; }
    }
}
