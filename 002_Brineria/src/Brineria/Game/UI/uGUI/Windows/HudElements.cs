/*
 * HUD element bits that combine with bitwise OR; the composite members OR single bits together.
 */
using System;
using BRARIMEX;

namespace Brineria.Game.UI.uGUI.Windows
{
    [FlagsAttribute]
    public enum HudElements
    {
        None 	= 0,
        Exp		= 1,
        Coins	= 2,
        Money	= 4,
        Respect = 8,
        Resources = 16,
        Products = 32,
        MauiChallange = 1024,
        /// <summary>
        /// Addition binds before |, but the bits are distinct, so the result is 1087, which is
        /// every single flag.
        /// </summary>
        All = 1024 + 32 + 16 | 1 | 2 | 4 | 8,

        //HUD keys
        PlayerValues = 1  | 2 | 4 | 8 | 16 | 32,
        PlayerValuesNoSettings = 1  | 2 | 4 | 8 | 16 | 32,

        AllResources = 2 | 4 | 16 | 32 
    }
}
