/*
 * Fixed integer codes for the age check's keys; the numbered members run consecutively from 48 to
 * 57.
 */
namespace Brineria.Game.UI.uGUI.Windows.AgeVerify
{
    public enum AgeVerifyKey
    {
        X = 88,
        OK = 79,
        N0 = 48,
        N1 = 49,
        N2 = 50,
        N3 = 51,
        N4 = 52,
        N5 = 53,
        N6 = 54,
        N7 = 55,
        N8 = 56,
        N9 = 57,
    }
}
