/*
 * Holds the data for one profession's levelup: Initialize reads the profession's current level,
 * rewards and experience, and LevelupProf asks the active player service to perform the level up.
 */
using BRARIMEX.Collections;

namespace Brineria.Game.UI.uGUI.Windows.Levelup
{
    public class ReputationLevelupViewModel : IReputationData
    {
        public int LevelView { get; private set; }
        public string Description { get; private set; }
        public int ProfId => _playerProf.Entity.ID;
        public int Exp { get; private set; }

        public DynamicArray<GameEntityTransfer> Rewards { get { return rewards; } }

        public void Initialize(PlayerProf playerProf)
        {
            this._playerProf = playerProf;
            // Cleared first so calling Initialize again replaces rather than appends rewards.
            rewards.Clear();
            var curentLevel = playerProf.Proficiency.Level;
            // Shows the level being reached: a profession at level 3 is displayed as 4, while
            // rewards and experience come from level 3's config.
            LevelView = curentLevel + 1;
            Description = TextService.ReputationLevelup.Description(playerProf.Entity.Localize());

            var leveReward = playerProf.Entity.ProfessionalLevels.GetRewards(curentLevel);
            Rewards.AddRange(leveReward);
            Exp = playerProf.Entity.ProfessionalLevels.GetConfig(curentLevel).xp;
        }

        public void LevelupProf()
        {
            var playerService = GameService.ActivePlayerService;
            var levelupStatus = playerService.LevelupProf(_playerProf);
            // A negative status is only logged; the window still closes afterwards.
            if(levelupStatus < 0)
            {
                UnityEngine.Debug.LogError($"Can't levelup prof with id: {_playerProf.ProfId}, error: {levelupStatus}");
            }
        }
        private PlayerProf _playerProf;
        protected readonly DynamicArray<GameEntityTransfer> rewards = new DynamicArray<GameEntityTransfer>();
    }
}
