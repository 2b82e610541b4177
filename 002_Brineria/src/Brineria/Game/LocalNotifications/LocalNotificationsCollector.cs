/*
 * Builds the list of scheduled local push notifications from the active player's state. A caller
 * passes a buffer to FillNotifications, which keeps it as the shared output list and, once a
 * player service and player exist, runs a series of gatherers: return reminders, contracts,
 * collections, rotation, chests, traders, daily chests, challenges and discounts. Each gatherer
 * works out a fire time and calls CreateNotification, which looks up a configured entity by name,
 * localizes its text and packs action, priority and type into extra. A name with no entity yields
 * null, which AddNotification drops. Game time is a Unix-style TimeSpan and fire times are local
 * DateTime values, so TimeSpan targets are turned into offsets from DateTime.Now.
 */
using System;
using System.Collections.Generic;
using Brineria.Game.Controllers;
using Brineria.Game.Jobs;
using Brineria.Game.Trades;
using UnityEngine;
using BRARIMEX.Data;
using BRARIMEX.Collections;

namespace Brineria.Game.LocalNotifications
{
    /// <summary>
    /// Configured definition of one notification, looked up by name in GameData.LocalNotifications;
    /// its type, priority and repeat interval are copied into every LocalNotificationVO built from
    /// it.
    /// </summary>
    public class LocalNotificationEntity:IHaveName
    {
        protected string name;
        public LocalNotificationType type;

        public LocalNotificationInterval repeatInterval;
        public int priority;
        public DynamicArray<string> messages;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Returns a random entry of messages as a text key; when messages is null the entity's own
        /// name is used as the key, and CreateNotification then passes that key to Lang.GetText.
        /// </summary>
        public string GetMessage()
        {
            if (messages != null)
            {
                return messages.Random();
            }
            else
            {
                return Name;
            }
        }
    }

    public class LocalNotificationsCollector
    {
        /// <summary>
        /// Single shared instance, created on the first read of Mono.
        /// </summary>
        protected static LocalNotificationsCollector mono;

        public static LocalNotificationsCollector Mono
        {
            get { return mono ?? (mono = new LocalNotificationsCollector()); }
        }

        protected PlayerService activeGameService;

        public Player Player
        {
            get { return PlayerService.Player; }
        }

        public PlayerService PlayerService
        {
            // On first read falls back to GameService.ActivePlayerService and caches it; the
            // setter replaces the cached service, and Player reads through this property.
            get { return activeGameService ?? (activeGameService = GameService.ActivePlayerService); }
            set { activeGameService = value; }
        }

        /// <summary>
        /// Local time the current session began; AddPlayerRotationNotifications compares it with
        /// DateTime.Now to detect the first minute of play.
        /// </summary>
        public DateTime SessinStartTime { get; set; }

        /// <summary>
        /// Unix-style time of the previous session; zero or negative turns the rotation
        /// notification off.
        /// </summary>
        public TimeSpan PrevSessionTime { get; set; }

        /// <summary>
        /// Each non-null entry adds one claimable-collection notification one minute ahead.
        /// </summary>
        public DynamicArray<ItemCollectionEntity> AvailableCollections { get; set; }

        /// <summary>
        /// Output list for the current fill; it is the caller's buffer, assigned in
        /// FillNotifications and appended to by every gatherer.
        /// </summary>
        protected DynamicArray<LocalNotificationVO> notifications;


        /// <summary>
        /// Drops the null results that CreateNotification gives for unknown names and the contract
        /// helpers give for missing contracts.
        /// </summary>
        private void AddNotification(LocalNotificationVO notification)
        {
            if (notification != null)
            {
                notifications.Add(notification);
            }
        }

        public void FillNotifications(DynamicArray<LocalNotificationVO> buffer)
        {
            // Assigned before the null checks, so the field points at the caller's buffer even on
            // an early return; the buffer is not cleared here, so entries are added after whatever
            // it already holds.
            notifications = buffer;
            if(PlayerService == null)
                return;
            if(PlayerService.Player == null)
                return;
            // Gatherers append in this order, which is the order entries appear in the buffer.
            AddGeneralNotifications();

            AddContractNotifications();

            AddBankNotifications();
            AddCollectionNotifications();
            AddPlayerRotationNotifications();
            AddChallengeNotifications();
            AddTradersNotifications();
            AddDailyChests();
            AddChallangeNotifications();

            AddDiscountNotifications();
        }

        private void AddDiscountNotifications()
        {
            // All discount dates are compared in this Unix-style time and converted through the
            // TimeSpan overload of CreateNotification.
            TimeSpan unixTime = GameTime.UnixTime();
            foreach (DiscountEntity entity in GameData.Discounts)
            {
                // An active discount for this type takes the first branch; otherwise the entity's
                // next scheduled date is used.
                PlayerDiscount discount = Player != null ? Player.Discounts.GetActiveDiscount(entity.type) : null;
                if (discount != null && discount.Date != null)
                {
                    switch (discount.Type)
                    {
                        case DiscountType.LuckyAmulet:
                            // Amulet reminder one minute from now, added only while that minute
                            // still falls before the discount ends.
                            TimeSpan time = unixTime + TimeSpan.FromMinutes(1);
                            if (time < discount.Date.endDate)
                            {
                                AddNotification(CreateNotification("ADS_REMINDER", time));
                            }
                            break;
                        case DiscountType.Coins:
                            if (TagUtility.HasTag(entity, GameTags.LUCKY_AMULET_REWARD))
                            {
                                // Aims six hours before the end; if that moment has passed, falls
                                // back to thirty minutes before. Example: end at now+4h makes the
                                // six-hour mark past, so the notification fires at now+3h30m; with
                                // end at now+20m both marks are past and nothing is added.
                                time = discount.Date.endDate - TimeSpan.FromHours(6);
                                if (time <= unixTime)
                                    time = discount.Date.endDate - TimeSpan.FromMinutes(30);
                                if (time > unixTime)
                                {
                                    AddNotification(CreateNotification("ADS_BONUS_LAST_CHANCE_NOTIFICATION", time));
                                }
                            }
                            break;
                    }
                }
                else
                {
                    // With no active discount, only a future LuckyAmulet date gets a last-chance
                    // notification, six hours before its end.
                    DiscountDateEntity nextDiscount = entity.GetNearestDate();
                    if (nextDiscount != null && nextDiscount.endDate > unixTime)
                    {
                        switch (entity.type)
                        {
                            case DiscountType.LuckyAmulet:
                                TimeSpan time = nextDiscount.endDate - TimeSpan.FromHours(6);
                                if (time > unixTime)
                                {
                                    AddNotification(CreateNotification("ADS_RARE_ITEM_LAST_CHANCE_NOTIFICATION", time));
                                }
                                break;
                        }
                    }
                }
            }
        }

        void AddChallangeNotifications()
        {
            // One start/reminder message pair per challenge type; each call works out its own case
            // from the player's challenge status.
            AddChallengeNotification(ChallengeType.OceanFest, "PUSH_OCEANFEST_01", "PUSH_OCEANFEST_03");
            AddChallengeNotification(ChallengeType.Kakamora, "PUSH_MESSAGE_KAKAMORA_EVENT_STARTED", "PUSH_MESSAGE_KAKAMORA_EVENT_REMINDER");
        }

        /// <summary>
        /// For a challenge the player has not joined, schedules the start message at the configured
        /// start date if it is still ahead; for one in progress, schedules the reminder six hours
        /// before the challenge timer completes. Example: completion at unixTime+10h gives a
        /// reminder at DateTime.Now plus 4h.
        /// </summary>
        private void AddChallengeNotification(ChallengeType challengeType, string challangeStartMsg, string challangeReminderMsg)
        {
            var unixTime = GameTime.UnixTime();
            var playerChallenge = Player.Challenges.GetChallenge(challengeType);

            if (playerChallenge == null || playerChallenge.Status == PlayerChallengeStatus.None)
            {
                var challengeConfig = GameData.GetActualChallange(challengeType);
                if (challengeConfig != null)
                {
                    var startDate = ChallengeTools.Mono.ChallengeStartDate(challengeConfig);
                    if (startDate.HasValue && startDate.Value > unixTime)
                    {
                        // The Unix-time gap is added to local now, so the fire date is the same
                        // distance ahead as the start date.
                        AddNotification(CreateNotification(challangeStartMsg, DateTime.Now.AddSeconds((startDate.Value -  unixTime).TotalSeconds)));
                    }
                }
            }
            else if (playerChallenge.Status != PlayerChallengeStatus.None)
            {
                var challangeEnd = playerChallenge.Timer.Data.CompleteTime;
                var time = challangeEnd - TimeSpan.FromHours(6);
                if (time > unixTime)
                {
                    AddNotification(CreateNotification(challangeReminderMsg, DateTime.Now.AddSeconds((time - unixTime).TotalSeconds)));
                }
            }
        }

        private void AddDailyChests()
        {
            // A city without a job schedule gives no daily-chest notifications.
            DynamicArray<PlayerJobTime> jobTimings = Player.City.jobSchedule;
            if (jobTimings == null)
                return;
            for (int i = 0; i < jobTimings.size; i++)
            {
                PlayerJobTime jobTiming = jobTimings.array[i];
                if (TagUtility.HasTag(jobTiming.JobEntity, GameTags.DAILY_CHEST))
                {
                    // Remaining time until the next spawn; a spawn time already passed makes this
                    // negative and puts the fire time earlier than now.
                    TimeSpan spawnTimeRemain = jobTiming.spawnNext - GameTime.UnixTime();
                    AddNotification(CreateNotification("PUSH_MESSAGE_DAILY_CHEST_WAITING", DateTime.Now.AddSeconds(spawnTimeRemain.TotalSeconds)));
                }
            }
        }

        private void AddTradersNotifications()
        {
            // Borrowed pooled list, filled with the traders visiting the player's default city and
            // handed back at the end of the method.
            DynamicArray<PlayerTrader> cityTraders = DynamicArray<PlayerTrader>.Lazy.Get();
            int cityID = Player.country.GetDefaultCity().ID;
            Player.Traders.GetCityVisitTraders(cityID, cityTraders);
            for (int i = 0; i < cityTraders.size; i++)
            {
                PlayerTrader trader = cityTraders.array[i];
                PlayerTraderPresence location = trader.GetTraderLocation(cityID);
                if (location == null)
                    continue;
                // Only a trader whose location is on cooldown with a running, not-yet-ready timer
                // gets an arrival notification at that timer's end.
                if (!location.IsOnCooldown)
                    continue;
                PlayerGameContract timer = location.CooldownTimer;
                if (timer == null || timer.IsReadyView)
                    continue;
                AddNotification(CreateContractNotification("PUSH_MESSAGE_TRADER_ARIVED", timer));
            }
            DynamicArray<PlayerTrader>.Lazy.Return(ref cityTraders);
        }

        private void AddChallengeNotifications()
        {
            // If a chest is opening, only the first such chest gets an opened notification and the
            // method returns, so the available-chests pass never runs in that case.
            for (int i = 0; i < Player.Chests.chests.size; i++)
            {
                PlayerChest chest = Player.Chests.chests.array[i];
                if (chest.IsOpening)
                {
                    AddNotification(CreateContractNotification("PUSH_MESSAGE_LALOTAI_CHEST_OPENED", chest.OpenTimer));
                    return;
                }
            }
            for (int i = 0; i < Player.Chests.chests.size; i++)
            {
                PlayerChest chest = Player.Chests.chests.array[i];
                // Adds one notification one minute ahead for each chest not ready to open, so two
                // such chests add two entries.
                if (!chest.IsReadyToOpen)
                {
                    AddNotification(CreateNotification("PUSH_MESSAGE_CHESTS_AVAILABLE", DateTime.Now.AddMinutes(1)));
                }
            }
        }

        private void AddPlayerRotationNotifications()
        {
            // No recorded previous session means there is nothing to compare against.
            if (PrevSessionTime.TotalSeconds <= 0)
                return;

            TimeSpan sinceLastSession =GameTime.UnixTime() - PrevSessionTime;
            // Fires only for a player returning after at least seven days, and only while the
            // current session is strictly between 0 and 60 seconds old.
            if (sinceLastSession.TotalDays >= 7)
            {
               TimeSpan currentSessionTime = DateTime.Now - SessinStartTime;
                if (currentSessionTime.TotalSeconds > 0 && currentSessionTime.TotalSeconds < 60) // first minute of this session
                {
                    AddNotification(CreateNotification("PUSH_MESSAGE_PLAYER_ROTATION", DateTime.Now.AddMinutes(1)));
                }
            }
        }

        private void AddCollectionNotifications()
        {
            if (AvailableCollections == null) return;
            for (int i = 0; i < AvailableCollections.size; i++)
            {
                ItemCollectionEntity collection = AvailableCollections.array[i];
                if (collection == null)
                    continue;
                AddNotification(CreateNotification("PUSH_MESSAGE_COLLECTION_CLAIMABLE", DateTime.Now.AddMinutes(1)));
            }
        }

        private void AddBankNotifications()
        {

        }

        private void AddGeneralNotifications()
        {
            // The six-hour come-back message is added only during the primary tutorial; the four
            // return reminders below are always added.
            if (Player.Tutorial.IsPrimaryTutorial())
            {
                AddNotification(CreateNotification("PUSH_MESSAGE_COME_BACK", DateTime.Now.AddHours(6)));
            }
            AddNotification(CreateNotification("PUSH_MESSAGE_RETURN_24_HOURS", DateTime.Now.AddHours(24)));
            AddNotification(CreateNotification("PUSH_MESSAGE_RETURN_48_HOURS", DateTime.Now.AddHours(48)));
            AddNotification(CreateNotification("PUSH_MESSAGE_RETURN_72_HOURS", DateTime.Now.AddHours(72)));
            AddNotification(CreateNotification("PUSH_MESSAGE_RETURN_7_DAYS", DateTime.Now.AddDays(7)));
        }

        private void AddOfferNotifications()
        {
            for (int i = 0; i < Player.Offers.ActiveOffers.size; i++)
            {
                PlayerOffer activeOffer = Player.Offers.ActiveOffers.array[i];
                if (activeOffer.CooldownTimer == null)
                {
                    continue;
                }
                if (activeOffer.CooldownTimer.TimeLeft <= 0)
                    continue;
                if (activeOffer.CooldownTimer.TimeLeft > 21600)//"6 hours"
                    continue;
                int nextTimeToResolve;
                if (activeOffer.CooldownTimer.TimeLeft > 3900)//"1hour 5 minutes"
                {
                    nextTimeToResolve = 3600;
                }
                else
                {
                    nextTimeToResolve = activeOffer.CooldownTimer.TimeLeft - 5 * 60;//5 minutes reserve
                    if (nextTimeToResolve < 30)//less then half of minute nothing
                    {
                        continue;
                    }
                }
                LocalNotificationVO notif = CreateNotification("PUSH_MESSAGE_OFFER_REMINDER", DateTime.Now.AddSeconds(nextTimeToResolve));
                string productName = TextService.GetText(activeOffer.Entity.title);
                notif.message = string.Format(notif.message, productName, productName);
                AddNotification(notif);
            }
        }

        private void AddContractNotifications()
        {
            // Construction, sale and restoration contracts get a notification each; tree, craft
            // and crop contracts are reduced to the one with the longest TimeLeft in each group,
            // so the group notification fires when the last of them finishes. Example: crops with
            // 120 s and 900 s left give one ALL_CROPS_READY at 900 s.
            PlayerContract longestCroupsContr = null;
            PlayerContract longestCraftsContr = null;
            PlayerContract lowestTreesContr = null;
            PlayerContract longestCroupsFull = null;
            PlayerContract longestCraftsFull = null;
            PlayerContract lowestTreesFull = null;
            DynamicArray<PlayerContract> contracts = Player.Commerce.contracts;
            for (int i = 0; i < contracts.size; i++)
            {
                PlayerContract contract = contracts.array[i];
                if (contract == null) continue;
                // Finished contracts and contracts with no building are skipped before any
                // category check.
                if (contract.TimeLeft <= 0)
                    continue;
                PlayerBuilding construction = contract.Construction;
                if (construction == null) continue;
                // A building under construction takes precedence over the tree, craft and crop
                // checks.
                if (construction.IsUnderConstruction())
                {
                    AddNotification(CreateContractNotification("PUSH_MESSAGE_CONSTRUCTION_READY", contract));
                    continue;
                }
                if (construction.Building.IsTreeBuilding())
                {
                    if (lowestTreesContr == null || contract.TimeLeft < lowestTreesContr.TimeLeft)
                    {
                        lowestTreesContr = contract;
                    }
                    if (lowestTreesFull == null || contract.TimeLeft > lowestTreesFull.TimeLeft)
                    {
                        lowestTreesFull = contract;
                    }
                    continue;
                }
                if (contract.IsCraftContract)
                {
                    if (longestCraftsContr == null || contract.TimeLeft < longestCraftsContr.TimeLeft)
                    {
                        longestCraftsContr = contract;
                    }
                    if (longestCraftsFull == null || contract.TimeLeft > longestCraftsFull.TimeLeft)
                    {
                        longestCraftsFull = contract;
                    }
                    continue;
                }
                if (contract.IsCropContract)
                {
                    if (longestCroupsContr == null || contract.TimeLeft < longestCroupsContr.TimeLeft)
                    {
                        longestCroupsContr = contract;
                    }
                    if (longestCroupsFull == null || contract.TimeLeft > longestCroupsFull.TimeLeft)
                    {
                        longestCroupsFull = contract;
                    }
                    continue;
                }
                // Checked after the building categories, so a contract matching one of those never
                // reaches the sale or job branches.
                if (contract.sale != null)
                {
                    AddNotification(CreateContractNotification("PUSH_MESSAGE_TRADING_CANOE_RETURNED", contract));
                    continue;
                }

                if (contract.JobEntity != null)
                {
                    if (contract.JobEntity.IsDestroyJob)
                        continue;

                    // Destroy jobs and other jobs add nothing; a restoration adds a notification
                    // only when its duration is over 30 seconds.
                    if(contract.JobEntity.IsRestorationJob)
                    {
                        if (contract.view.GetDuration().TotalSeconds > 30)
                        {
                            AddNotification(CreateContractNotification("PUSH_MESSAGE_BUILDING_RESTORED", contract));
                        }
                    }
                    continue;
                }
            }
            // A group with no contracts leaves its variable null, which yields null and is dropped
            // by AddNotification.
            AddNotification(CreateContractNotification("PUSH_MESSAGE_ALL_CROPS_READY", longestCroupsFull));
            AddNotification(CreateContractNotification("PUSH_MESSAGE_ALL_CRAFTS_READY", longestCraftsFull));
            AddNotification(CreateContractNotification("PUSH_MESSAGE_TREES_READY", lowestTreesFull));
        }

        private LocalNotificationVO CreateContractNotification(string message, PlayerContract contract)
        {
            // Uses the contract's view timer; a null contract gives null.
            return contract != null ? CreateContractNotification(message, contract.view) : null;
        }

        private LocalNotificationVO CreateContractNotification(string message, PlayerGameContract contract)
        {
            if (contract == null) return null;
            int second = contract.TimeLeft;
            // Fire time is at least 60 seconds ahead: 15 s left becomes 60 s, and 0 or negative
            // also becomes 60 s.
            if (second < 60)second = 60;
            return CreateNotification(message, DateTime.Now.AddSeconds(second));
        }

        private LocalNotificationVO CreateNotification(string name, TimeSpan fireData)
        {
            // Converts a Unix-style target into local time: a target 1000 s past
            // GameTime.UnixTime() fires at DateTime.Now plus 1000 s.
            return CreateNotification(name, DateTime.Now.AddSeconds((fireData - GameTime.UnixTime()).TotalSeconds));
        }

        private LocalNotificationVO CreateNotification(string name, DateTime fireData)
        {
            // The name is both the lookup key and the action value stored in extra.
            LocalNotificationEntity entity = GameData.LocalNotifications.GetByName(name);
            if (entity == null)
            {
                //bad push name
                return null;
            }
            // Message and title are localized here; extra repeats the name, priority and numeric
            // type as strings, next to the typed priority and repeat interval fields.
            LocalNotificationVO vo = new LocalNotificationVO
            {
                message = Lang.GetText(entity.GetMessage()),
                title = Lang.GetText("PUSH_MESSAGE_TITLE"),
                extra = new Dictionary<string, string>
                {
                    {"action",name},
                    {"priority",entity.priority.ToString()},
                    {"type",((int)entity.type).ToString()}
                },
                fireData = fireData,
                priority = entity.priority,
                repeatInterval = entity.repeatInterval,
                
            };
            return vo;
        }
    }
}
