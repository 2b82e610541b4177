/*
 * Builds the player-wide token set: id, level, user group from abService, deployment environment
 * name, both currencies and XP, then the building count, whether the player has paid, profile
 * years and per-storage item counts. Each optional part of the player is skipped when null. The
 * abService field is filled by Inject through AutoWire, so Inject must run before Tokenize.
 * Per-item keys come from formatting the ITEM_NAME_COUNT pattern against a scratch route-values
 * set that holds the item's name.
 */
using System;

using Brineria.MVCS;
using Brineria.MVCS.Routing;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.IO;
using BRARIMEX.Collections;
using System.Collections.Generic;

namespace Brineria.Game.Routing
{
    public class PlayerStateTokenizer : Tokenizer<Player>, IInjectable
    {
        /// <summary>
        /// Set by Inject and read by Tokenize with no null check.
        /// </summary>
        protected ABService abService;
        public PlayerStateTokenizer() : base()
        {
        }

        public void Inject(IContext context)
        {
            context.AutoWire<ABService>(ref abService);
        }

        public override void Tokenize(ITokenizationContext context, Player value, IRouteValues tokens)
        {
            tokens[GameTokens.PLAYER_ID] = new PackValue(value.OfflineID);
            // The level is written under both PLAYER_LEVEL and LEVEL.
            tokens[GameTokens.PLAYER_LEVEL] = new PackValue(value.Level);

            tokens[GameTokens.USER_GROUP] = new PackValue(abService.GetUserGroup());
            tokens[GameTokens.ENVIRONMENT] = new PackValue(GetEnvName(GameEnv.DeployEnv));
            tokens[GameTokens.SC] = new PackValue(value.GetCurrency(CurrencyType.Money));
            tokens[GameTokens.HC] = new PackValue(value.GetCurrency(CurrencyType.Coins));
            tokens[GameTokens.XP] = new PackValue(value.XP);
            tokens[GameTokens.LEVEL] = new PackValue(value.Level);
            

            if (value.City != null)
            {
                TokenizeCity(value.City, tokens);

            }
            if (value.vault != null)
            {
                TokenizeVault(context, value.vault, tokens);
            }
            if (value.Profile != null)
            {
                TokenizeProfile(value.Profile, tokens);
            }
            if (value.Inventory != null)
            {
                TokenizeInventory(context, value.Inventory, tokens);
            }

            

           
        }
        private static void TokenizeProfile(PlayerProfile profile, IRouteValues tokens)
        {
            tokens[GameTokens.YEARS] = new PackValue(profile.Years);
        }
        private static void TokenizeCity(PlayerCity city, IRouteValues tokens)
        {
            tokens[GameTokens.BUILDINGS_TOTAL_COUNT] = new PackValue(city.Entity.buildings.Count);
        }
        private static void TokenizeVault(ITokenizationContext context, PlayerVault vault, IRouteValues tokens)
        {
            bool userPays = false;
            PlayerVaultHistory history = vault.history;
            if (history != null)
            {
                IList<PlayerPaymentEntry> payments = history.payments;
                // USER_PAYS is true only when the vault history has at least one payment entry,
                // and a missing history or payment list counts as false.
                userPays = payments != null && payments.Count > 0;
            }
            tokens[GameTokens.USER_PAYS] = new PackValue(userPays);
        }
        private static void TokenizeInventory(ITokenizationContext context, PlayerInventory inventory, IRouteValues tokens)
        {
            DynamicArray<PlayerStorage> storages = inventory.storages;
            if (storages != null)
            {
                TokenizeStorages(context, storages, tokens);
            }
        }
        private static void TokenizeStorages(ITokenizationContext context, IList<PlayerStorage> storages, IRouteValues tokens)
        {
            for (int i = 0, l = storages.Count; i < l; i++)
            {
                PlayerStorage storage = storages[i];
                // Each storage is also handed to the context, so the keys from its own tokenizer
                // are added alongside the per-item counts.
                context.Tokenize(storage, tokens);
               
                // One scratch route-values set per storage is used only to format keys, and NAME
                // is replaced for each record before formatting.
                using (IRouteValues r = RouteValuesFactory.Get())
                {
                    PlayerStorage.Enumerator record = storage.GetEnumerator();
                    while (record.MoveNext())
                    {
                        object entity = record.entity.AsObject();
                        IHaveName named = entity as IHaveName;
                        // Entities without a name are packed as the raw object instead.
                        r[GameTokens.NAME] = named != null ? new PackValue(named.Name) : PackValue.Object(entity);
                        // If the same item appears in two storages, only the later count is kept
                        // under the formatted key.
                        tokens[RouteUtility.Format(GameTokens.ITEM_NAME_COUNT, r)] = new PackValue(record.count);
                    }
                }

            }
        }
        /// <summary>
        /// Maps the deploy environment to its token string, and any value without a case yields
        /// "unknown".
        /// </summary>
        private static string GetEnvName(DeployEnvironment env)
        {
            switch (env)
            {
                case DeployEnvironment.Local: return "unity_editor";
                case DeployEnvironment.Development: return "development";
                case DeployEnvironment.Integration: return "integration";
                case DeployEnvironment.QA: return "qa";
                case DeployEnvironment.Stage: return "production";
                case DeployEnvironment.Live: return "store";
                default: return "unknown";
            }
        }
    }
}
