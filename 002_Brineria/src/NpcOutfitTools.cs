/*
 * Resolves the OutfitEntity for player professionals, workers and special citizens. It first finds
 * their CreatureEntity through its own NpcEntityTools instance, then looks up the creature's
 * outfitEntityID in GameData.OutfitEntities. A shared instance is available through Mono.
 */
using Brineria.Game;
using Brineria.Game.AI;

public class NpcOutfitTools
{
    protected Brineria.Game.AI.Outfit.Runtime.NpcEntityTools entityTools;
    protected bool initialized;
    private static NpcOutfitTools _mono;

    public NpcOutfitTools()
    {
        InitializeSource();
    }

    public static NpcOutfitTools Mono
    {
        get
        {
            return _mono ?? (_mono = new NpcOutfitTools());
        }
    }

    /// <summary>
    /// Guarded by initialized, so entityTools is created only once per instance.
    /// </summary>
    protected void InitializeSource()
    {
        if (initialized) return;
        initialized = true;

        entityTools = new Brineria.Game.AI.Outfit.Runtime.NpcEntityTools();
    }


    public OutfitEntity GetOutfit(Brineria.Game.PlayerProf model)
    {
        var creatureEntity = entityTools.Get(model);
        return GetOutfit(creatureEntity);
    }

    public OutfitEntity GetOutfit(Brineria.Game.PlayerWorker model)
    {
        var creatureEntity = entityTools.Get(model);
        return GetOutfit(creatureEntity);
    }

    public OutfitEntity GetOutfit(Brineria.Game.SpecialCitizen model)
    {
        var creatureEntity = entityTools.Get(model);
        return GetOutfit(creatureEntity);
    }

    /// <summary>
    /// A null creature gives null. Otherwise the result is whatever GetByID returns for the
    /// creature's outfit ID.
    /// </summary>
    public OutfitEntity GetOutfit(CreatureEntity creatureEntity)
    {
        if (creatureEntity == null)
            return null;

        return Brineria.Game.GameData.OutfitEntities.GetByID(creatureEntity.outfitEntityID);
    }

    /// <summary>
    /// Maps 1 to Male and 0 to Female, and any other ID to None.
    /// </summary>
    public NpcGender GenderByOutfitBaseID(int id)
    {
        switch (id)
        {
            case 1:
                return NpcGender.Male;
            case 0:
                return NpcGender.Female;
            default:
                return NpcGender.None;
        }
    }
}
