/*
 * Tracks one profession's level and the XP collected toward the next level, using the Levels table
 * found on the profession's item entity. GiveXP adds XP and emits GAIN_EXP. When autolevel is on,
 * it then calls TryLevelup, which spends the requirement and emits LEVEL_UP.
 */
using Brineria.Game.Entity;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game
{
    public class Proficiency
    {
        public readonly PlayerProf prof;
        public bool autolevel;

        protected int level;
        /// <summary>
        /// XP collected since the last level-up, not total XP; TryLevelup subtracts each spent
        /// requirement from it.
        /// </summary>
        protected int offsetXP;

        protected Levels levels;

        public Proficiency(PlayerProf prof)
        {
            this.prof = prof;
        }

        public int Level
        {
            get { return level; }
        }

        public int OffsetXP
        {
            get { return offsetXP; }
        }

        public int MaxLevel
        {
            get { return Levels.MaxLevel; }
        }

        public bool IsLeveling
        {
            get { return Levels != null && level < Levels.MaxLevel; }
        }

        public DialogEntity GetLevelupDialog(int configLevel)
        {
            // Reads the config of configLevel - 1, the level being left; a null config gives a
            // null dialog.
            ProfLevelEntity config = Levels.GetConfig(configLevel - 1);
            return config == null ? null : GameData.Dialogs.GetByID(config.dialogId);
        }

        public Levels Levels
        {
            get
            {
                if(levels != null)
                {
                    return levels;
                }

				// The table is cached only when it asks a positive XP amount for level 1.
				// Otherwise null is returned, and the lookup is repeated on the next access.
				ItemEntity itemEntity = prof != null ? prof.Entity : null;
				if (itemEntity != null)
				{
					Levels entityLevels = itemEntity.ProfessionalLevels;
					if (entityLevels != null && entityLevels.GetNextLevelOffsetXP(1) > 0)
					{
						return levels = entityLevels;
					}
				}

                return null;
            }
        }

        public int GiveXP(int deltaXP)
        {
            if (deltaXP < 0)
                return 0;

            offsetXP += deltaXP;
            PlayerProf.GAIN_EXP.Emit(prof);

            int requireXP = GetNextLevelOffsetXP();
            // Without autolevel, XP only accumulates and the caller must level up through
            // TryLevelup. At most one level is gained per call, even if the XP covers several.
            if (offsetXP < requireXP || !autolevel)
                return 0;

            return TryLevelup();
        }

        public int TryLevelup()
        {
            if (!IsLeveling)
                return -1;

            int requireXP = GetNextLevelOffsetXP();
            // TryLevelup refuses until enough XP toward the next level has been collected.
            if (offsetXP < requireXP)
                return -1;

            // Example: needing 100 with 130 collected raises the level by one and carries 30 over.
            level++;
            offsetXP -= requireXP;

            PlayerProf.LEVEL_UP.Emit(prof);
            return 1;
        }

        public bool CanLevelup()
        {
            int requireXP = GetNextLevelOffsetXP();
            if (!IsLeveling || offsetXP < requireXP)
                return false;

            return true;
        }

        /// <summary>
        /// Returns 0 for a negative level or a missing table. Level 0 also gives 0, because the
        /// table has no config below level 1.
        /// </summary>
        public int GetNextLevelOffsetXP()
        {
            if (level < 0)
                return 0;

            if (Levels == null)
                return 0;

            return Levels.GetNextLevelOffsetXP(level);
        }

        /// <summary>
        /// Progress toward the next level: 30 of 120 gives 0.25, and a zero requirement counts as
        /// full.
        /// </summary>
        public float NormalizeOffsetXP()
        {
            int requireXP = GetNextLevelOffsetXP();

            if (requireXP == -1)
                return 1;

            if (requireXP < 0)
                return 0;

            if(requireXP == 0)
                return 1;

            return (float)offsetXP/requireXP;
        }

        /// <summary>
        /// Orders by level, then by XP toward the next level.
        /// </summary>
        public int CompareTo(Proficiency other)
        {
            if (other == null)
                return 1;
            int byLevel = level.CompareTo(other.level);
            return byLevel != 0 ? byLevel : offsetXP.CompareTo(other.offsetXP);
        }

        /// <summary>
        /// Both setters write the value as given, with no range check and no event.
        /// </summary>
        public void SetLevel(int value)
        {
            level = value;
        }

        public void SetOffsetXP(int value)
        {
            offsetXP = value;
        }
    }
}
