/*
 * Context button for one production job of a construction. OnRepaint shows the icon and name of
 * the job's reward item and plays a color blink while an unfinished quest task targets that item
 * or job. A pointer press on a job that needs the plant tool starts planting and sets a short
 * timer that then blurs UI focus. A click on any other job creates and launches a contract at the
 * construction's maximum level through the owning window's tools.
 */
using System;
using Brineria.ResourceSystem;
using Brineria.Game.Jobs;
using Brineria.Game.UI.Data;
using Brineria.Motion;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Reactive;
using UnityEngine;
using UnityEngine.EventSystems;
using Brineria.Game.UI.Symbols;
using BRARIMEX.Utility;



namespace Brineria.Game.UI.uGUI.Windows.Elements
{
    public class uGUIJobContextButton : uGUIElement
    {
        #region Variables

        public uGUIConstructionContextButtons window;

        /// <summary>
        /// Seconds left before UI focus is released after a planting press; null when no release is
        /// pending.
        /// </summary>
        protected float? closeDelay;

        public readonly Linker _ = new Linker();

        protected Reference iconRef;

        #endregion Variables

        #region Properties

        public JobEntity Job
        {
            get { return viewData.GetObject("Job") as JobEntity; }
            set
            {
                ViewData["Job"] = value;
                // Assigning null hides the button; any job shows it.
                gameObject.SetActive(value != null);
            }
        }

        #endregion Properties

        protected override void OnInitialize()
        {
            iconRef = Reference.Create(x =>  _.Icon.SetOverrideSprite(x.AsSprite()));

            UILinks.InitLinks(_, gameObject);

            base.OnInitialize();

            UICreationTools.SetupColorBurnBlink(_.ColorMotion, false);
            EventListener.AddEvent(EventTriggerType.PointerDown, OnPointerDown);
            EventListener.AddEvent(EventTriggerType.PointerClick, OnPointerClick);
        }

        protected override void OnRepaint()
        {
            base.OnRepaint();
            var job = this.Job;

            var рецептItem = job?.GetProductionItem();
            // The reward entity is used only when it is an item; otherwise the icon and label are
            // cleared.
            ItemEntity recepeItem = рецептItem?.Reward.entity.AsItem();

            GameResources.NextSprite(iconRef, recepeItem?.GetIconPath() ?? default(AssetUri));
            _.Label.SetText(recepeItem != null ? Lang.GetText(recepeItem.Name) : null);

            if (рецептItem != null)
            {
                // A task matches when its inventory objective names the reward item or its job
                // objective names this job.
                var taskData = GameService.ActivePlayer.Quests.FindIntentTaskData(it =>
                {
                    var invObj = it.TaskEntity.Objective as InventoryObjective;
                    if (invObj != null)
                    {
                        if (invObj.Entity.Equals(recepeItem))
                            return true;
                    }
                    var jobObj = it.TaskEntity.Objective as JobObjective;
                    if (jobObj != null)
                    {
                        if (jobObj.Entity.ID == job.ID)
                            return true;
                    }
                    return false;
                });

                // The blink keeps running while a matching task is unfinished; otherwise it stops
                // and rewinds to its start.
                if (taskData != null && !taskData.IsComplete)
                {
                    _.ColorMotion.Continue();
                }
                else
                {
                    _.ColorMotion.Stop();
                    _.ColorMotion.AdvanceTo(0f);
                }
            }
            else
            {
                // With no production item, the blink stops without a rewind.
                _.ColorMotion.Stop();
            }

        }

        protected override void Update()
        {
            base.Update();

            UpdateCloseDelay();
        }

        private void UpdateCloseDelay()
        {
            if (closeDelay == null)
                return;

            // Example: starting from 0.2 at 60 frames per second, this reaches zero after about 12
            // frames; focus is then blurred once and the timer cleared.
            closeDelay -= Time.deltaTime;
            if (closeDelay > 0)
                return;

            closeDelay = null;
            FocusService.Mono.UI.Blur(false);
        }

        private void OnPointerDown(uGUIEventListener source)
        {
            // Jobs that do not need the plant tool are left to OnPointerClick.
            if (!FieldToolManager.RequirePlantTool(Job))
                return;

            // Focus is released 0.2 seconds after the press, through UpdateCloseDelay, rather than
            // at once.
            closeDelay = 0.2f;
            FieldToolManager.Mono.PlantItem(Job.GetIconView(), Job, null);
        }

        private void OnPointerClick(uGUIEventListener source)
        {
            // A click cancels any pending delayed blur; plant-tool jobs were already handled on
            // pointer down.
            closeDelay = null;
            var windowData = window.Data;

            if (FieldToolManager.RequirePlantTool(Job))
                return;

            // Any of three checks can stop the launch: no contract, a contract that cannot launch,
            // or a negative launch result. Focus is blurred only after a successful launch.
            var contract = window.Tools.CreateContract(windowData.Construction, windowData.Construction.ContractMaxLevel, Job);
            if (contract == null)
                return;
            if (!window.Tools.CanLaunchContract(contract))
                return;
            if (window.Tools.LaunchContract(windowData.Construction, contract) < 0)
                return;
            FocusService.Mono.UI.Blur(false);

        }

        #region Nested Classes

        public class Linker : AnimatedButton
        {
        }

        #endregion Nested Classes
    }
}
