/*
 * Holds a player's challenges, one per type as long as they are created through RequireChallenge,
 * and keeps them bound to the current player. GetChallenge finds an existing one by a linear scan.
 * RequireChallenge adds a new one of that type when none exists. Advance passes the tick on only
 * to challenges whose status is Active.
 */
using System;

using BRARIMEX.Collections;

namespace Brineria.Game
{
    public class PlayerChallenges : Player.Component
    {
        #region constructors / destructors

        public PlayerChallenges(Player player)
            : base(player)
        {
            ActiveChallenges = new DynamicArray<PlayerChallenge>();
        }

        #endregion

        #region properties

        /// <summary>
        /// Набор всех текущих челленджей игрока
        /// </summary>
        public DynamicArray<PlayerChallenge> ActiveChallenges { get; set; }

        public PlayerChallenge MauiChallenge
        {
            get { return GetChallenge(ChallengeType.Maui); }
        }

        public PlayerChallenge TalaChallenge
        {
            get { return GetChallenge(ChallengeType.Tala); }
        }

        public PlayerChallenge Kakamora
        {
            get { return GetChallenge(ChallengeType.Kakamora); }
        }

        public PlayerChallenge Oceanfest
        {
            get { return GetChallenge(ChallengeType.OceanFest); }
        }

        #endregion

        #region methods

        public PlayerChallenge GetChallenge(ChallengeType type)
        {
            for (int i = 0; i < ActiveChallenges.size; i++)
            {
                PlayerChallenge challenge = ActiveChallenges.array[i];
                if (challenge.Type == type)
                {
                    return challenge;
                }
            }
            return null;
        }

        /// <summary>
        /// Get or create: the first call for a type appends a new challenge, and later calls return
        /// that same instance.
        /// </summary>
        public PlayerChallenge RequireChallenge(ChallengeType type)
        {
            return GetChallenge(type) ?? CreateChallenge(type);
        }

        protected PlayerChallenge CreateChallenge(ChallengeType type)
        {
            // The new challenge is appended to ActiveChallenges, so later GetChallenge calls for
            // this type find it.
            var result = new PlayerChallenge(Player) { Type = type };
            if (player != null)
            {
                result.SetPlayer(player);
            }
            ActiveChallenges.Add(result);
            return result;
        }

        protected override void OnSwitchPlayer()
        {
            // After the component's player changes, every held challenge is moved to the new
            // player as well.
            base.OnSwitchPlayer();
            for (int i = 0; i < ActiveChallenges.size; i++)
            {
                var challenge = ActiveChallenges.array[i];
                challenge.SetPlayer(Player);
            }
        }

        public void Advance(IAdvanceData advanceData)
        {
            for (int i = 0; i < ActiveChallenges.size; i++)
            {
                var challenge = ActiveChallenges.array[i];
                // Disabled and ReadyToCollect challenges are skipped, so only challenges that
                // still have an incomplete task advance.
                if (challenge.Status == ChallengeStatus.Active)
                {
                    challenge.Advance(advanceData);
                }
            }
        }

        #endregion
    }
}
