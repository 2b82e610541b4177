namespace Brineria.Game
{
    public static class BuildZoneHelper
    {
        /// <summary>
        /// The zone a building is placed in, read from its placement tags; a building with none of
        /// them goes to the city.
        /// </summary>
        public static AreaPurpose FromEntity(this BuildingEntity entity)
        {
            if (entity == null)
                return AreaPurpose.None;

            var tags = entity.tags;
            if (tags == null)
                return AreaPurpose.City;
            if (tags.HasTag(GameTags.WATER_COAST))
                return AreaPurpose.WaterCoast;
            if (tags.HasTag(GameTags.WATER))
                return AreaPurpose.Water;
            if (tags.HasTag(GameTags.BEACH))
                return AreaPurpose.Beach;
            if (tags.HasTag(GameTags.VILLAGE))
                return AreaPurpose.Village;
            if (tags.HasTag(GameTags.VILLA))
                return AreaPurpose.Villa;
            return AreaPurpose.City;
        }
    }
}
