namespace Brineria.Game
{
    /// <summary>
    /// Each property looks up a localized string by key and falls back to the given English text;
    /// several results are format strings with a {0} placeholder.
    /// </summary>
    public class ConstructinsWindowLang : TextService
    {
        /// <summary>
        /// Build
        /// </summary>
        public static string Title
        {
            get { return GetText("SHOP_NAME", "Build"); }
        }

        /// <summary>
        /// Back
        /// </summary>
        public static string Back
        {
            get { return GetText("SHOP_MOBILE_BACK", "BACK"); }
        }
        /// <summary>
        /// Your Balance:
        /// </summary>
        public static string YourBalance
        {
            get { return GetText("MOBILE_UPGRADE_BALANCE", "Your Balance:"); }
        }
        /// <summary> Add </summary>
        public static string AddMoney { get { return GetText("TOPBAR_ADDMONEY", "Add"); } }
        
        /// <summary> View info </summary>
        public static string Info { get { return GetText("SHOP_VIEW_INFO", "View info"); } }

        /// <summary>
        /// Capacity: {0} residents
        /// </summary>
        public static string Capacity
        {
            // Format string: string.Format with a resident count of 12 gives "Capacity: 12
            // residents".
            get { return GetText("HINT_PREC_LIVING", "Capacity: {0} residents"); }
        }

        /// <summary>
        /// Floors: {0}
        /// </summary>
        public static string Floors { get { return GetText("FLOOR_COUNT", "Floors: {0}"); } }

        /// <summary>
        /// Eco: {0}
        /// </summary>
        public static string Ecology
        {
            get { return GetText("SHOP_COST_ECO", "Eco: {0}"); }
        }
        /// <summary>
        /// Requires: {0} units
        /// </summary>
        public static string RequireElectricity
        {
            // Format placeholder takes the electricity units the building consumes.
            get { return GetText("SHOP_EFFECT_ELECTRICITY", "Requires: {0} units"); }
        }

        /// <summary>
        /// Generates: {0} units.
        /// </summary>
        public static string GenerateElectricity
        {
            // Format placeholder takes the electricity units the building produces.
            get { return GetText("SHOP_EFFECT_GIVEELECTRICITY", "Generates: {0} units."); }
        }

        /// <summary>
        /// Required Workers: {0}
        /// </summary>
        public static string Workers
        {
            get { return GetText("SHOP_EFFECT_POPULATION", "Required Workers: {0}"); }
        }
        /// <summary>
        /// Unlocked at level {0}
        /// </summary>
        public static string UnlockLevel
        {
            // Format placeholder takes the player level needed, e.g. 5 gives "Unlocked at level
            // 5".
            get { return GetText("SHOP_UNLOCK", "Unlocked at level {0}"); }
        }
    }
}
