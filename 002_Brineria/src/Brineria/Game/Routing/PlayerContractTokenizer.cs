/*
 * Tokenizes a contract by first letting the context tokenize its building, then adding the time
 * left, a contract type string, the building's scene GameObject, per-item level stats, queue slots
 * and the job id. Because the building goes first, the keys written here replace any same-named
 * ones set for the building. GetContractType is public and static, and PlayerBuildingTokenizer
 * reuses it for the head of a building's queue.
 */
using System;

using Brineria.MVCS.Routing;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.IO;
using BRARIMEX.Collections;

using Brineria.Game.Jobs;
using Brineria.Game.UI;
using UnityEngine;

namespace Brineria.Game.Routing
{
    
    public class PlayerContractTokenizer : Tokenizer<PlayerContract>
    {
        public PlayerContractTokenizer() : base()
        {
        }

        public override void Tokenize(ITokenizationContext context, PlayerContract value, IRouteValues tokens)
        {
            JobEntity job = value.JobEntity;
            PlayerBuilding construction = value.Construction;
            PlayerContractQueue contractQueue = construction != null ? construction.contractQueue : null;
            // This runs before the local writes so that they take precedence, and a null
            // construction is passed to the context as it is.
            context.Tokenize(construction, tokens);

            tokens[GameTokens.TIME_LEFT] = new PackValue(value.TimeLeft);
            tokens[GameTokens.CONTRACT_TYPE] = new PackValue(GetContractType(value));
            // The GameObject is packed as an object value, and it is null when there is no
            // building or no UI control for it.
            tokens[GameTokens.GAME_OBJECT] = PackValue.Object(GetGameObject(value));

            WriteStatsByLevel(value, tokens);

            if (contractQueue != null)
            {
                tokens[GameTokens.CONTRACT_FREE_SLOTS] = new PackValue(contractQueue.FreeSlots);
                tokens[GameTokens.CONTRACT_QUEUE_CAPACITY] = new PackValue(contractQueue.Capacity);
            }

            if (job != null)
            {
                tokens[GameTokens.JOB_ID] = new PackValue(job.ID);
            }
        }

        static public string GetContractType(PlayerContract contract)
        {
            
            // Income contracts are checked in a fixed order (destroy, restore, crop, craft, sale),
            // and the first match wins. An income contract matching none of these falls through to
            // "contract", like any purpose other than Build.
            switch (contract.Purpose)
            {
                case ContractType.Income:
                {
                    JobEntity jobEntity = contract.JobEntity;
                    if (jobEntity != null)
                    {
                        // This job ID is reported as destroy whatever its flags say.
                        if (jobEntity.ID == 268)
                        {
                            return "destroy";
                        }
                        if (jobEntity.IsDestroyJob)
                        {
                            return "destroy";
                        }
                        if (jobEntity.IsRestorationJob)
                        {
                            return "restore";
                        }
                    } 
                    if(contract.IsCropContract)
                    {
                        return "crop";
                    }
                    if(contract.IsCraftContract)
                    {
                        return "craft";
                    }
                    if (contract.sale != null)
                    {
                        return "sale";
                    }
                    break;
                }
                case ContractType.Build:
                    return "construction";
            }
            return "contract";
        }

        /// <summary>
        /// Adds one token for each item in the contract's outcome where the player's by-level count
        /// is at least 1, keyed as "&lt;item name&gt;.earn.by-level" in lower case. Entities that
        /// are not items are skipped.
        /// </summary>
        static public void WriteStatsByLevel(PlayerContract contract, IRouteValues tokens)
        {
            Player player = contract.Player;
            PlayerStats stats = player.stats;
            // One writer is reused for every key and cleared before each one, so no key picks up
            // text from an earlier item.
            using (MemoryWriter writer = MemoryWriter.Get())
            {
                using (DynamicArray<GameEntityTransfer> outcome = DynamicArray<GameEntityTransfer>.Get())
                {
                    contract.GetOutcome(outcome);
                    for (int i = 0; i < outcome.size; i++)
                    {
                        GameEntityTransfer transfer = outcome.array[i];
                        GameEntityCount item = transfer.item;
                        GameEntity entity = item.entity;
                        if (entity.type != GameEntity.ITEM)
                        {
                            continue;
                        }
                        int level = stats.GetCountByLevelOf(entity, true);
                        if (level < 1)
                        {
                            continue;
                        }
                        writer.Clear();
                        writer.Write(entity.GetName());
                        writer.Write(".earn.by-level");
                        // Example: an item named "Wheat" gives the key "wheat.earn.by-level".
                        writer.ToLowerCase();
                        // If the outcome holds the same item twice, the second write replaces the
                        // first.
                        tokens[writer.AsText()] = new PackValue(level);
                    }
                }
            }
        }

        static public GameObject GetGameObject(PlayerContract contract)
        {
            if (contract == null)
            {
                return null;
            }
            PlayerBuilding construction = contract.Construction;
            if (construction == null)
            {
                return null;
            }
            // Looks up the UI control bound to this building, and a building with no control gives
            // null.
            UIBuildingControl control = UIBuildingControl.ByEntity(construction);
            return control != null ? control.gameObject : null;
        }
    }
}
