/*
 * Holds the slots shown in the chests window and turns a tap on a slot into an open or launch
 * request, plus a separate speed-up request. Update rebuilds the chests list from the active
 * player's chests, pads it with nulls up to three slots, and subscribes to the ready-to-open
 * event. OpenChest chooses a path by chest state: a ready chest goes through an Exchange whose
 * success callback opens it through the player service, while an idle chest is launched directly.
 * Outcomes are reported through the public Action fields, which are invoked without null checks,
 * so the owner must assign them first. PlayerChestExtensions.IsLocked tells whether some other
 * chest is already opening or opened.
 */
using BRARIMEX;
using BRARIMEX.Data;
using UnityEngine;
using BRARIMEX.Collections;
using System;
using Brineria.Game;
using Brineria.Game.Commands;
using Promises;
using Brineria.MVCS;

namespace Brineria.Game.UI.uGUI.Windows.Chests
{
    public class ChestsUIViewModel
    {
        /// <summary>
        /// Minimum slot count; Update appends null placeholders until the list reaches it.
        /// </summary>
        private const int ItemCount = 3;

        public Action<PlayerChest> onChestReady;
        public Action<PlayerChest> onChestOpened;
        public Action<PlayerChest> onChestLaunched;
        public Action onLockedByAnotherChest;

        public readonly DynamicArray<PlayerChest> chests = new DynamicArray<PlayerChest>();

        protected Player Player
        {
            get
            {
                return GameService.ActivePlayer.GetPlayerOrMock();
            }
        }

        public void Update()
        {
            Clear();
            chests.AddRange(Player.Chests.chests);

            // Example: with one player chest, two nulls are appended and the list holds 3 entries;
            // with four chests nothing is appended and the list keeps all 4.
            for(int i = chests.Count; i < ItemCount; i++)
            {
                chests.Add(null);
            }

            Context.Game.Tie<PlayerChestEvent>(PlayerChestEvent.READY_TO_OPEN, ChestIsReadyToOpen);
        }

        private void ChestIsReadyToOpen(PlayerChestEvent data)
        {
            onChestReady(data.chest);
        }

        private void Clear()
        {
            chests.Clear();
        }

        public void OpenChest(PlayerChest chestData)
        {
            // A chest that is opening but not yet ready matches neither branch, so a tap on it
            // does nothing here.
            if (chestData.IsReadyToOpen)
            {

                new Exchange<PlayerChest>()
                    .ContextAsDeal(chestData)
                    .Success(CheckExchangeComplete)
                    .ResolveNew();
            }
            else if (!chestData.IsOpening)
            {
                // A negative result means the launch failed, and -2 is reported as a lock by
                // another chest.
                int result = GameService.ActivePlayerService.LaunchChest(chestData);

                if (result < 0)
                {

                    if (result == -2)
                    {
                        onLockedByAnotherChest();
                    }
                    else
                    {
                        Debug.LogError("Can't launch chest, error code: " + result);
                    }
                }
                else
                {
                    onChestLaunched(chestData);
                }
            }
        }

        private void CheckExchangeComplete(PlayerChest chest)
        {
            int result = GameService.ActivePlayerService.OpenChest(chest);
            if (result >= 0)
            {
                onChestOpened(chest);
            }
            else
            {
                Debug.LogError("Can't open chest, error code: " + result);
            }
        }

        public void SpeedupChest(PlayerChest chestData)
        {

            // Uses the chest's open timer contract as the deal, and on success forces that
            // contract; a negative result is only logged.
            new Exchange<PlayerGameContract>()
                .ContextAsDeal(chestData.OpenTimer)
                .Success(delegate(PlayerGameContract contract)
                    {
                        int result = GameService.ActivePlayerService.ForceContract(contract, true);

                        if (result < 0)
                        {
                            Debug.Log("Can't force open chest contract, error: " + result);
                        }
                    })
                .ResolveNew();
        }
    }

    public static class PlayerChestExtensions
    {
        /// <summary>
        /// Returns true as soon as any chest other than this one, compared by reference, is opening
        /// or opened; the chest's own state is ignored, and an empty chest list gives false.
        /// </summary>
        public static bool IsLocked(this PlayerChest thisChest)
        {
            foreach (var chest in GameService.ActivePlayer.Chests.chests)
            {
                if (!object.ReferenceEquals(thisChest, chest) && (chest.IsOpening || chest.IsOpened))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
