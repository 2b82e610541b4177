/*
 * Upgrades a version-3 save to version 4. A player still in the primary tutorial is replaced with
 * a new-game player, and the method returns 0 without further steps. Otherwise, Maui and Tui prof
 * flags and related quests are adjusted from the buildings in the default city, and it returns 1.
 */
using CityBuilder.Buildings;

namespace Brineria.Game
{
    public class GameV3Migration : GameMigration
    {
        public override int FromVersion => 3;
        public override int ToVersion => 4;

        public override int Migrate()
        {
            bool tutorialNotCompleted = MigrateTutorialNotCompleted();
            if (tutorialNotCompleted)
            {
                return 0;
            }
            MauiSpasibo();
            MigrateTuiIntroduced();

            return 1;
        }

        /// <summary>
        /// If a building with BuildingID 1126 is in the default city, quests 189, 190 and 191 are
        /// added to the done list, and the prof is introduced with spawning allowed. If there is no
        /// such building, the prof is left unintroduced with spawning blocked.
        /// </summary>
        private void MauiSpasibo()
        {
            PlayerCity playerCity = this.Player.country.GetDefaultCity();
            PlayerBuilding mauiChampion = playerCity.Entity.GetBuilding(x => x.BuildingID == 1126);
            // Prof 423 may be absent. If it is, its flags are left untouched.
            PlayerProf mauiProf = this.Player.Staff.GetProf(GameConstants.MAUI_PROF_ID);
            if (mauiChampion == null)
            {
                if (mauiProf != null)
                {
                    mauiProf.Introduced = false;
                    mauiProf.BlockSpawn = true;
                }
                return;
            }
            var questIDs = new[] {189, 190, 191};
            for (int i = 0; i < questIDs.Length; i++)
            {
                int questID = questIDs[i];
                this.Player.Quests.DoneQuestIds.Add(questID);
            }
            
            if (mauiProf != null)
            {
                mauiProf.Introduced = true;
                mauiProf.BlockSpawn = false;
            }
            
        }

        private bool MigrateTutorialNotCompleted()
        {
            if (this.Player.Tutorial.IsPrimaryTutorial() == false)
            {
                return false;
            }

            // The fresh player is written back into Save, so the caller's later Update with this
            // Player keeps the new game.
            PlayerSave newGameSave = GameService.Active.SaveService.CreateNewGameSave();
            this.Player = newGameSave.CreatePlayer();
            this.Save.Update(this.Player);
            return true;
        }

        private void MigrateTuiIntroduced()
        {
            PlayerProf tuiProf = this.Player.Staff.GetProf(GameConstants.TUI_PROF_ID);
            PlayerCity playerCity = this.Player.country.GetDefaultCity();
            // Matches on the building type 175, not on a building instance ID.
            PlayerBuilding playerBuilding = playerCity.Entity.GetBuilding(x => x.BuildingID == 175);
            if (tuiProf != null)
            {
                // Marked introduced only when no building of that type exists.
                tuiProf.Introduced = playerBuilding == null;
            }
        }
    }
}
