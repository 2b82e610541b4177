/*
 * Defines the HUD element flags and two landing targets for flying-resource animations. The first
 * is a button whose icon center is the landing point and which pulses its receive animation on
 * arrival; the second is a plain rect-based point that does nothing on arrival.
 */
using System;
using Brineria.Game.UI.Symbols;
using Project.Game.UI.uGUI.Windows.HUD;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine.UI;


namespace Brineria.Game.UI.uGUI.Windows
{
    [Flags]
    public enum HudElements
    {
        None = 0,
        Coins = 1 << 0,
        Money = 1 << 1,
        ResourceBar = 1 << 2,
        Exp = 1 << 5,
        //no money from xp
        NoMFXBoost = 1 << 7,
        All = Coins | Money | ResourceBar | Exp,
        PlayerValues = All,
        AllMinusCoins = All & ~Coins,
    }

    public static class HudElementsExt
    {
        /// <summary>
        /// Returns true only when every bit of check is set in source, so None always passes; e.g.
        /// AllMinusCoins (38) with Coins (1) gives 38 &amp; 1 = 0, which is false.
        /// </summary>
        public static bool HasFlag( this HudElements source, HudElements check )
        {
            return ( source & check ) == check;
        }
    }

    public class DestPointButtonLinks : AnimatedButton, IFlyResourceDestenation
    {
        public ILiveValue< UnityEngine.Vector3 > DestenationPoint { get; private set; }

        public UnityEngine.RectTransform DestenationTransform
        {
            get { return Icon.rectTransform; }
        }

        public Action< int > FinishCallback { get; private set; }

        public ReceiveItemHudAnimation Anination {
            get { return RequireComponent< ReceiveItemHudAnimation >(); }
        }

        /// <summary>
        /// The landing point is taken from the icon's center at this moment, after base.Initialize.
        /// The arrival count is ignored and only the pulse animation plays.
        /// </summary>
        public override void Initialize( )
        {
            base.Initialize();
            DestenationPoint = LiveValue.Create( BRARIMEX.Utility.UnityTools.CenterPoint( DestenationTransform ) );
            FinishCallback = count => {
                Anination.Play();
            };
        }
    }

    public class FlyDestenationPoint : IFlyResourceDestenation
    {
        /// <summary>
        /// The callback is a no-op, so invoking it on arrival has no effect.
        /// </summary>
        public FlyDestenationPoint( UnityEngine.RectTransform transform )
        {
            DestenationTransform = transform ;
            DestenationPoint = BRARIMEX.LiveValue.Create( BRARIMEX.Utility.UnityTools.CenterPoint( DestenationTransform ) );
            FinishCallback = a => { };
        }

        #region Implementation of IFlyResourceDestenation

        public Action< int > FinishCallback { get; private set; }

        private static Action<int> ick;

        public BRARIMEX.ILiveValue< UnityEngine.Vector3 > DestenationPoint { get; private set; }

        public UnityEngine.RectTransform DestenationTransform { get; private set; }

        #endregion
    }
}
