/*
 * Enums for challenges and character icons, with explicit values for challenge action, type and
 * status.
 */
using BRARIMEX.Collections;
using Brineria.Data;

namespace Brineria.Game
{
    public enum ChallengeAction
    {
        /// <summary>
        /// 完成
        /// </summary>
        Complete = 1,

        /// <summary>
        /// 领取奖励
        /// </summary>
        CollectReward = 2,
    }

    public enum ChallengeType
    {
        /// <summary>
        /// None is -1, so real types start at 0 with Maui; a zero-initialized field reads as Maui,
        /// not None.
        /// </summary>
        None = -1,
        Maui = 0,
        Tala = 1,
        Kakamora = 2,
        OceanFest = 3,
        Daily = 4,
        SpecialOrder = 5
    }

    public enum ChallengeStatus : int
    {
        Disabled = 0,
        Active = 1,
        ReadyToCollect = 2
    }

    public enum CharacterIconRecordType
    {        
        None = 0,

        Status = 1,
        
        Emotion = 2,
    }

    public enum CharacterIconType
    {
        None,

        Quest,
    }
}
