/*
 * Finds CreatureEntity records in GameData.CreatureEntities for the different NPC model types.
 * Each Get overload null-checks its argument, then picks a subtype and an identifier. All but the
 * ItemEntity overload pass these to GetCreature, a linear scan that returns the first entity whose
 * classifier matches type, subtype and ID. Lookups return null when the model, its entity or the
 * creature list is null, or when nothing matches. A shared instance is created lazily through
 * Mono, though the constructor stays public.
 */
namespace Brineria.Game.AI.Outfit.Runtime
{
    /// <summary>
    /// This class is intended to be a common source for acquiring int values for NPC
    /// models so these values are not scattered through multiple classes.
    /// </summary>
    public class NpcEntityTools
    {
        protected bool initialized;
        private static NpcEntityTools _mono;

        public NpcEntityTools()
        {
        }

        /// <summary>
        /// Created on first access, and later reads return the same instance.
        /// </summary>
        public static NpcEntityTools Mono
        {
            get
            {
                return _mono ?? (_mono = new NpcEntityTools());
            }
        }

        /// <summary>
        /// Professionals are matched by the ID of the model's Entity, with type Human.
        /// </summary>
        public CreatureEntity Get(Brineria.Game.PlayerProf model)
        {
            if (model == null || model.Entity == null)
                return null;

            return GetCreature(CreatureSubtype.Professional, CreatureType.Human, model.Entity.ID);
        }

        /// <summary>
        /// Unlike the other overloads, this scan ignores creature type: any Professional whose
        /// identifierID equals the item's ID matches.
        /// </summary>
        public CreatureEntity Get(ItemEntity model)
        {
            if (model == null)
                return null;

            var creatures = GameData.CreatureEntities;
            if (creatures == null)
                return null;

            foreach (var entity in creatures)
            {
                var classifier = entity.creatureClassifier;
                if (classifier == null)
                    continue;
                if (classifier.creatureSubtype != CreatureSubtype.Professional)
                    continue;
                if (classifier.identifierID != model.ID)
                    continue;

                return entity;
            }

            return null;
        }

        public CreatureEntity Get(PlayerWorker model)
        {
            if (model == null || model.Entity == null)
                return null;

            return GetCreature(CreatureSubtype.Worker, CreatureType.Human, model.Entity.ID);
        }

        /// <summary>
        /// Special citizens are matched by SpecialCitizenID rather than by an Entity's ID.
        /// </summary>
        public CreatureEntity Get(SpecialCitizen model)
        {
            if (model == null)
                return null;

            return GetCreature(CreatureSubtype.SpecialCitizen, CreatureType.Human, model.SpecialCitizenID);
        }

        public CreatureEntity Get(PetEntity petEntity)
        {
            if (petEntity == null)
                return null;

            return GetCreature(CreatureSubtype.Pet, CreatureType.Human, petEntity.ID);
        }

        /// <summary>
        /// Returns the first randomizable Human of the given gender in list order, not a random
        /// pick, or null if none qualifies.
        /// </summary>
        public CreatureEntity GetRandomCitizen(NpcGender gender)
        {
            var creatures = GameData.CreatureEntities;
            if (creatures == null)
                return null;

            foreach (var entity in creatures)
            {
                if (!entity.randomizable)
                    continue;

                var classifier = entity.creatureClassifier;
                if (classifier == null)
                    continue;
                if (classifier.creatureType != CreatureType.Human)
                    continue;
                if (classifier.gender != gender)
                    continue;

                return entity;
            }

            return null;
        }

        /// <summary>
        /// Checks run in the order type, subtype, identifier, and the first entity passing all
        /// three is returned. With duplicate IDs the earlier list entry wins.
        /// </summary>
        protected CreatureEntity GetCreature(CreatureSubtype subtype, CreatureType type, int identifierID)
        {
            var creatures = GameData.CreatureEntities;
            if (creatures == null)
                return null;

            foreach (var entity in creatures)
            {
                var classifier = entity.creatureClassifier;
                if (classifier == null)
                    continue;
                if (classifier.creatureType != type)
                    continue;
                if (classifier.creatureSubtype != subtype)
                    continue;
                if (classifier.identifierID != identifierID)
                    continue;

                return entity;
            }

            return null;
        }
    }
}
