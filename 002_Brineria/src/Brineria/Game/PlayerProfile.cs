using BRARIMEX;

namespace Brineria.Game
{
    /// <summary>
    /// Instance of this class are contains player profile.
    /// </summary>
    public class PlayerProfile : Player.Component
    {
        public string name;
        public string email;
        public string facebookID;
        public string birthDay;

        #region ctor & dispose
        public PlayerProfile(Player player) : base(player)
        {
            // Sets the player again after the base constructor.
            this.player = player;
        }
        #endregion

        /// <summary>
        /// Get player's years based on attribute birthDay.
        /// </summary>
        public int Years
        {
            get
            {
                int result;
                // birthDay must hold just a year; any other text gives 0, and future years are
                // limited to 0.
                return int.TryParse(birthDay, out result)? BRARIMEXMath.Max(0, System.DateTime.Now.Year - result) : 0;
            }
        }
    }
}
