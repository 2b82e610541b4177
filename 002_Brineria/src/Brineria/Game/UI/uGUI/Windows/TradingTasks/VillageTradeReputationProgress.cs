/*
 * Reputation progress bar for a village trade that also serves as a destination for flying
 * resources. Initialize takes the destination point from the centre of the current level element
 * and wires FlyCallback as the finish callback. Each arriving amount is added to the stored
 * current count, but only while canAccept is true. When the count reaches the max while the
 * proficiency is still levelling, the bar shows the levelup text, plays particles and blinks.
 * UpdateLeveupState reapplies that state from the stored counts.
 */
namespace Brineria.Game.UI.uGUI.Windows.TradingTasks
{
    using Brineria.Collections;
    using Brineria.MVCS;
    using Brineria.UI;
    using System;
    using System.Reactive.Disposables;
    using BRARIMEX.Collections;
    using BRARIMEX.Extensions;
    using BRARIMEX.Utility;
    using UnityEngine;
    using UnityEngine.UI;
    using Brineria.UI.uGUI;
    using BRARIMEX;
    using Brineria.Automation;
    using static Brineria.Automation.UnitAction;
    using Brineria.Motion;
    using BRARIMEX.Serialization;
    using Brineria.Game.Commands;
    using Brineria.Game.UI.uGUI.Windows.WorldMap;
    using Brineria.Game.UI.Windows;

    public class VillageTradeReputationProgress : Levelup.ReputationProgress, IFlyResourceDestenation
    {
        /// <summary>
        /// The last values passed to SetProgress, kept so that arriving amounts can be added on top
        /// of them.
        /// </summary>
        protected float currentCount;
        protected float maxCount;

        /// <summary>
        /// Gate for FlyCallback: arriving amounts are dropped while this is false.
        /// </summary>
        public bool canAccept = false;

        public Action<int> FinishCallback { get; private set; }

        public ILiveValue<Vector3> DestenationPoint { get; private set; }

        public RectTransform DestenationTransform
        {
            get { return CurrentLevel.GameObject.TryRectTransform(); }
        }

        public ParticleSystem LevelupParticleLoop
        {
            get { return GetComponentByObject<ParticleSystem>("levelup-particle-loop"); }
        }

        public ParticleSystem LevelupParticle
        {
            get { return GetComponentByObject<ParticleSystem>("levelup-particle"); }
        }

        public Proficiency prof;

        public uGUIColorBurnMotion ColorMotion
        {
            get { return RequireComponent<uGUIColorBurnMotion>(); }
        }

        public override void Initialize()
        {
            base.Initialize();

            DestenationPoint = LiveValue.Create(DestenationTransform.CenterPoint());
            FinishCallback = FlyCallback;

            UICreationTools.SetupButtonWithColorBurn(GameObject);
            UICreationTools.SetupColorBurnBlink(ColorMotion, false);
            ColorMotion.Stop();
        }

        public void UpdateLeveupState()
        {
            // Blinking and the looping particle follow IsOverExpiriensed; the loop is started only
            // if it isn't already playing, so it doesn't restart.
            EnableBlinking(IsOverExpiriensed);

            if (IsOverExpiriensed)
            {
                if (!LevelupParticleLoop.isPlaying)
                {
                    LevelupParticleLoop.Play();
                }
            }
            else
            {
                LevelupParticleLoop.Stop();
            }
        }

        public void EnableBlinking(bool isEnabled)
        {
            // Rewinds the colour motion to its start before continuing or stopping, so blinking
            // always restarts from the first frame and a stopped bar rests on that frame.
            ColorMotion.AdvanceTo(0f);
            if (isEnabled)
            {
                ColorMotion.Continue();
            }
            else
            {
                ColorMotion.Stop();
            }
        }

        public void SetMaxLevel()
        {
            Value.SetText(TextService.ReputationLevelup.MaxLevel);
            SetNormalizedProgress(1f);
        }

        public override void SetProgress(float current, float max)
        {
            currentCount = current;
            maxCount = max;

            // Example: current 7 with max 10 shows NPerM(7, 10) and fills the bar to 0.7. A
            // current of 10 or more shows the prof levelup text instead.
            if (prof.IsLeveling)
            {
                Value.SetText(current >= max ? TextService.Levelup.ProfLevelup
                    : TextService.Formatters.NPerM(current, max));

                SetNormalizedProgress(current / max);
            }
            else
            {
                // A proficiency that no longer levels shows the max-level text and a full bar,
                // whatever the counts are.
                SetMaxLevel();
            }
        }

        private void FlyCallback(int value)
        {
            if (!canAccept)
            {
                return;
            }

            // Example: at 8 of 10, an arriving 3 calls SetProgress(11, 10). That shows the levelup
            // text, and because IsOverExpiriensed is now true, both particles play and blinking
            // starts.
            SetProgress(currentCount + value, maxCount);
            if (IsOverExpiriensed)
            {
                LevelupParticle.Play();
                LevelupParticleLoop.Play();
                EnableBlinking(true);
            }
        }

        public bool IsOverExpiriensed
        {
            get
            {
                // Requires both a full count and a levelling proficiency, so a proficiency at max
                // level never triggers the levelup effects.
                return currentCount >= maxCount && prof.IsLeveling;
            }
        }
    }
}
