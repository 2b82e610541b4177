/*
 * Holds one automation run's settings, read from packed data by Deserialize, and answers which
 * cheats the bot may use. AutomationController reads its flags and optional overrides to set up
 * the player and turns the Reports names into reporters. GameAutomation picks configs by matching
 * AutomationRun to the current cycle. The two CanCheat methods check the item ID list and the
 * Cheats names, and CanCheatCondition can also raise a profession level while it answers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brineria;
using Brineria.Game;
using Project.Game.BehaveAutomation.Controllers;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Project.Game.BehaveAutomation.Configs
{
    public class AutomationConfig : IDeserializable
    {
        public const string automationConfigPath = "automation.json";

        //if this is false no Automation exists
        public bool ConfigEnabled;
        public bool AutomationEnabled;
        
        public string Strategy;
        public bool NewGame;

        public int? OverrideSoftCurrency;
        public int? OverrideHardCurrency;

        public bool UseWorldMarket;
        public bool UseVisitingTrader;

        public int? StartLevel;
        public int? MaxLevel;

        /// <summary>
        /// Reporter names; AutomationController.ApplyAutomation maps each known name to a reporter
        /// and skips any name it does not recognise.
        /// </summary>
        public DynamicArray<string> Reports = new DynamicArray<string>();
        public DynamicArray<string> Cheats = new DynamicArray<string>();

        public IList<int> CanCheatItemEntities = new DynamicArray<int>();
        public int? StopAfterLevelIncrement;
        public int? StopAfterLevelIncrementMinLevel;

        /// <summary>
        /// Cycle number this config belongs to; when cycling is on, GameAutomation.ConfigsForCycle
        /// keeps only configs whose value equals the current run index.
        /// </summary>
        public int AutomationRun;

        public bool? TutorialCompleted;
        
        /// <summary>
        /// True only when the entity converts to an item whose ID is listed; a null list or a
        /// non-item entity gives false.
        /// </summary>
        public bool CanCheatRequirement(GameEntity gameEntity)
        {
            if (CanCheatItemEntities == null)
            {
                return false;
            }

            ItemEntity itemEntity = gameEntity.AsItem();
            return itemEntity != null && CanCheatItemEntities.Contains(itemEntity.ID);
        }

        public bool CanCheatCondition(IGameConditionEntity gameConditionEntity)
        {
            var staffCondition = gameConditionEntity as StaffCondition;

            if (staffCondition != null)
            {
                // Only staff conditions are considered, and any other condition kind falls through
                // to false. HasProf is never cheated, and a staff condition type other than the
                // two handled ones throws.
                switch (staffCondition.ConditionType)
                {
                    case StaffConditionType.HasProf:
                        return false;
                    case StaffConditionType.ProfLevel:
                        // With this cheat enabled, a profession below the required level is raised
                        // to it before answering true: level 3 with Count 5 becomes 5, while a
                        // profession at 7 is left as it is. True is returned even when no
                        // profession is found.
                        if (Cheats.Contains("PROFESSIONAL_LEVEL_CONDITION"))
                        {
                            PlayerProf profession = GameService.ActivePlayer.Staff.GetProf(staffCondition.Id);

                            if (profession != null && profession.Proficiency.Level < staffCondition.Count)
                            {
                                profession.Proficiency.SetLevel(staffCondition.Count);
                            }

                            return true;
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            return false;
        }
        
        /// <summary>
        /// Keys are camelCase forms of the field names; the three lists are passed as the existing
        /// instances created by the field initialisers.
        /// </summary>
        public void Deserialize(IPackReadOnly info, ISerializationContext context)
        {
            PackUtils.Ref(info, (PackKey)"configEnabled", ref ConfigEnabled);

            PackUtils.Ref(info, (PackKey)"automationEnabled", ref AutomationEnabled);

            PackUtils.Ref(info, (PackKey)"strategy", ref Strategy);

            PackUtils.Ref(info, (PackKey)"newGame", ref NewGame);
            PackUtils.Ref(info, (PackKey)"overrideSoftCurrency", ref OverrideSoftCurrency);
            PackUtils.Ref(info, (PackKey)"overrideHardCurrency", ref OverrideHardCurrency);

            PackUtils.Ref(info, (PackKey)"useWorldMarket", ref UseWorldMarket);
            PackUtils.Ref(info, (PackKey)"useVisitingTrader", ref UseVisitingTrader);

            PackUtils.Ref(info, (PackKey)"startLevel", ref StartLevel);
            PackUtils.Ref(info, (PackKey)"maxLevel", ref MaxLevel);
            PackUtils.Ref(info, (PackKey)"stopAfterLevelIncrement", ref StopAfterLevelIncrement);
            PackUtils.Ref(info, (PackKey)"stopAfterLevelIncrementMinLevel", ref StopAfterLevelIncrementMinLevel);

            PackUtils.Ref(info, (PackKey)"tutorialCompleted", ref TutorialCompleted);

            PackUtils.Ref(info, (PackKey)"automationRun", ref AutomationRun);

            context.UnpackList(info[(PackKey)"reports"], Reports);
            context.UnpackList(info[(PackKey)"cheats"], Cheats);
            context.UnpackList(info[(PackKey)"canCheatItemEntities"], CanCheatItemEntities);
        }
    }
}
