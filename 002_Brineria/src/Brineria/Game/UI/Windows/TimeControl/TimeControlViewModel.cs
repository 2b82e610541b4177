/*
 * Holds a snapshot of sun time, local time of day and switch cost, filled from game services on
 * each Update. The window reads it on repaint.
 */
using UnityEngine;

namespace Brineria.Game.UI.Windows.TimeControl
{
    using System;

    public class TimeControlViewModel
    {
        public TimeSpan timeOfSun;
        public TimeOfDay timeOfDay;
        public GameEntityCount cost;

        public void Update()
        {
            UpdateTimeOfSun();
            UpdateTimeOfDay();
            cost = GameService.ActivePlayerService.GetSwitchTimeCost();
        }

        public void UpdateTimeOfSun()
        {
            SunComponent sun = SunComponent.Instance;
            // If no sun component exists, the previous sun time is kept.
            if (sun)
            {
                timeOfSun = sun.NowTime;
            }
        }

        public void UpdateTimeOfDay()
        {
            Player player = GameService.ActivePlayerService.GetPlayerUI();
            // Time of day comes from the UI player's city.
            timeOfDay = player.City.LocalTimeOfDay;
        }
    }
}
