namespace Brineria.Game.UI
{
    /// <summary>
    /// Maps the raw material entity ids to their hover icons and back; other ids give
    /// HoverType.None and other hovers give 0.
    /// </summary>
    public static class RawMaterialHelper
    {
        public static HoverType ResourceTypeToHover(int rawMaterialID)
        {
            switch (rawMaterialID)
            {
                case GameEntity.WOOD_ID: return HoverType.Wood;
                case GameEntity.ORE_ID: return HoverType.Ore;
                case GameEntity.OIL_ID: return HoverType.Oil;
                case GameEntity.CORN_ID: return HoverType.Corn;
                default: return HoverType.None;
            }
        }

        public static int HoverToResourceType(HoverType hoverType)
        {
            switch (hoverType)
            {
                case HoverType.Wood: return GameEntity.WOOD_ID;
                case HoverType.Ore: return GameEntity.ORE_ID;
                case HoverType.Oil: return GameEntity.OIL_ID;
                case HoverType.Corn: return GameEntity.CORN_ID;
                default: return 0;
            }
        }
    }
}
