/*
 * Works out which building info panel to show and which of its parts are visible for one selected
 * building. The source is either a placed player building or a plain building definition, and
 * setting one always clears the other. Recalculate resets every flag and then fills the layout
 * type, the info box, the context buttons and the territory flags from that source. Each part
 * keeps its switches as bits in one Bit8, so clearing a part sets its state to zero. Instances
 * live in a shared pool, and returning one to the pool clears both its source and its flags.
 */
using UnityEngine;
using System;

using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game.UI
{
public class ConstructionInfoLayout : INativePoolObject
{
    /// <summary>
    /// Shared pool that hands out reusable layouts; the factory registered in the static
    /// constructor is what it uses to create new instances.
    /// </summary>
    public static readonly NativeObjectPool<ConstructionInfoLayout> Lazy = new NativeObjectPool<ConstructionInfoLayout>();

    static ConstructionInfoLayout()
    {
        Factory.Initialize<ConstructionInfoLayout>(() => new ConstructionInfoLayout());
    }

    public ConstructionInfoLayout()
    {
        this.infoBox = new InfoBox();
        this.context = new ContextButtons();
        this.territory = new Territory();
    }

    /// <summary>
    /// Nothing needs resetting here, because OnReturn already cleared the instance and a newly
    /// built one starts with all flags at zero.
    /// </summary>
    void INativePoolObject.OnAcquire()
    {
    }

    void INativePoolObject.OnReturn()
    {
        this.Clear();
    }

#region Structure
    /// <summary>
    /// Backed by a byte and numbered from zero, so Empty is also the default value of the layout
    /// field.
    /// </summary>
    public enum LayoutType : byte
    {
        Empty,
        Context,
        ProfitContract,
        ConstructionContract,
        Craft,
        TradePort,
        VillageTrade,
        WorldTrade,
        RawStorage,
        ProductStorage,
        Bazaar,
        WorldMap,
        ChestsAltar,
        MauiChallenge,
        Achievements,
        BuldingLock,
        ExpandTerritory,
        Collections,
        PetCollections,
        Pet,
        VisitTraderPort,
        TimeControl,
    }
#endregion
#region Private

    /// <summary>
    /// The property setters null the other field, so at most one of these two is set at any time.
    /// </summary>
    private PlayerBuilding _construction;
    private BuildingEntity _baseConstruction;

    public readonly InfoBox infoBox;
    public readonly Territory territory;
    public readonly ContextButtons context;

#endregion
#region Public

    public LayoutType layout;

    public PlayerBuilding Construction
    {
        get { return this._construction; }
        set { this._construction = value; this._baseConstruction = null; }
    }

    public BuildingEntity BaseConstruction
    {
        // Falls back to the definition of the placed building when no plain definition was
        // assigned.
        get { return this._baseConstruction ?? this._construction.Building; }
        set { this._baseConstruction = value; this._construction = null; }
    }

    /// <summary>
    /// A placed building takes priority over a plain definition; when neither is set, everything
    /// stays cleared and the layout is Empty.
    /// </summary>
    public void Recalculate()
    {
        this.ClearInfo();

        if(this._construction != null)
        {
            RecalculateByConstruction(this._construction);
        }
        else if(this._baseConstruction != null)
        {
            RecalculateByBaseConstruction(this._baseConstruction);
        }
    }

    /// <summary>
    /// Unlike ClearInfo, this also drops the source building, so a later Recalculate produces an
    /// empty layout.
    /// </summary>
    public void Clear()
    {
        this._construction = null;
        this._baseConstruction = null;
        this.ClearInfo();
    }

    public void ClearInfo()
    {
        this.layout = LayoutType.Empty;
        this.infoBox.Clear();
        this.context.Clear();
        this.territory.Clear();
    }

    protected void RecalculateByConstruction(PlayerBuilding construction)
    {
        ClearInfo();

        var baseBuilding = construction.Building;
        if(baseBuilding == null)
        {
            return;
        }

        var player = GameService.ActivePlayer;

        var map = player.City.Map;
        // Territory counts as unlocked when the building forces it or the city map reports the
        // building's territory as unlocked.
        var unlocked = (baseBuilding.HasForceTerritoryUnlock || map.IsTerritoryUnlocked(construction));

        var QuestID  = baseBuilding.GetSettings().RequiredQuestID;
        // With no required quest (ID 0 or below), the quest counts as complete but never as
        // unlocking; an active required quest sets isUnlock.
        var isUnlock = (QuestID > 0) ? StaticQuestCondition.Active  (QuestID).Satisfy(player) : false;
        var complete = (QuestID > 0) ? StaticQuestCondition.Complete(QuestID).Satisfy(player) : true;
        var required = baseBuilding.RequireTerritory(player);

        var canHaveReq = required != null;
        var canHaveLvl = baseBuilding.Level <= player.Level;
        // && binds tighter than ||, so a territory veil passes whatever its quest, level or
        // territory state; for any other building, all four conditions must hold.
        var canSimple = !canHaveReq && complete && unlocked && canHaveLvl || baseBuilding.IsTerritoryVeil;
        // isUnlock lets a building whose required quest is active show info even when the simple
        // checks fail.
        var canDisplay = baseBuilding.CanDisplayInfo && (canSimple || isUnlock);

        if(canDisplay)
        {
            var contract = construction.Contract;

            if(contract != null)
            {
                switch(contract.Purpose)
                {
                    // A build contract shows the construction layout only while it is still
                    // running; a finished or boosted one leaves the layout Empty.
                    case ContractType.Build:
                        var openableByUser = construction.CanOpenByPlayer();
                        var notCompleted = !contract.FinishedByBoosting && !contract.IsComplete();
                        if(openableByUser && notCompleted) { this.layout = LayoutType.ConstructionContract; }
                        break;

                    case ContractType.Income:
                        this.layout = LayoutType.Craft; break;
                }
            }
            else
            {
                this.layout = ResolveBuildingLayout(baseBuilding);
            }

            var canOpen   = construction.IsOpen;
            var canBroken = baseBuilding.IsBroken;
            var cityEffect = construction.CalculateCityEffect();
            var canProfit  = baseBuilding.CanHaveContract() && !canBroken;
            var hasMax   = construction.HasMaxFloors();
            var canUpgrade = (!hasMax && baseBuilding.CanHaveUpgrade());
            var missionBoard = baseBuilding.HasContractJobs();
            var canName = baseBuilding.IsProductStorage || baseBuilding.IsProductStorage || baseBuilding.IsTradingCanoe;

            this.infoBox.Visible = true;
            this.infoBox.Name = true;                 // TOP NAME
            this.infoBox.Effect = cityEffect.HasValue; // BUILDING CITI EFFECT
            // Mission boards, meaning buildings with contract jobs, never show profit, and broken
            // buildings show neither profit nor construction time.
            this.infoBox.Profit = !canBroken && canProfit && !missionBoard;
            this.infoBox.ConstructionTime =        !canBroken && canUpgrade;
            this.context.Name     = !canName;                                     // BUILDING NAME
            // The Pet layout always enables the buttons; a generic Context layout needs the
            // building open, not broken, unlocked and not a decoration.
            this.context.Buttons  = (this.layout == LayoutType.Pet) || (this.layout == LayoutType.Context && canOpen && !canBroken && unlocked && !construction.Building.IsDecoration);
            // This reads infoBox flags, so it must run after they are set. For example, an
            // unlocked Context building without buttons and with only Visible and Name set in the
            // info box still shows the context panel.
            this.context.Visible  = (this.layout == LayoutType.Pet) || (this.layout == LayoutType.Context && unlocked && (this.context.Buttons || !this.infoBox.HasAnyExceptName));

            // Only one panel shows the top name: the info box shows it only when the context panel
            // is hidden.
            this.infoBox.Name = !this.context.Visible;

            // Pet is only used to drive the context flags above, so this method never leaves the
            // layout set to Pet.
            if(this.layout == LayoutType.Pet) { this.layout = LayoutType.Empty; }
        }
        else
        {
            // A building that fails any gate shows the lock layout only if it is a special
            // construction; one that passes every gate but cannot display info still gets a
            // visible context name.
            var hideBecauseOfLexicalConditions = !unlocked || !complete || !canHaveLvl || canHaveReq;

            if(hideBecauseOfLexicalConditions && construction.Building.IsSpecialConstruction)
            {
                this.layout = LayoutType.BuldingLock;
            }

            if(!hideBecauseOfLexicalConditions)
            {
                this.context.Name    = true;
                this.context.Visible = true;
            }
        }
    }

    protected void RecalculateByBaseConstruction(BuildingEntity baseConstruction)
    {
        ClearInfo();

        if(!baseConstruction.CanDisplayInfo) { return; }

        var player = GameService.ActivePlayer;

        // With no active player the effect is the default CityResources, and the Effect flag
        // follows its HasValue.
        var cityEffect = player != null ? player.City.CalculateBaseEffect(baseConstruction) : default(CityResources);
        var canPlayer  = baseConstruction.CanHaveContract();
        var canUpgrade = baseConstruction.CanHaveUpgrade();

        this.infoBox.Visible = baseConstruction.CanDisplayInfo;
        this.infoBox.Name = true;                 // TOP NAME
        this.infoBox.Effect = cityEffect.HasValue; // BUILDING CITI EFFECT
        this.infoBox.Profit = canPlayer;
        this.infoBox.ConstructionTime = canUpgrade;

        // The territory part is never shown for a plain definition.
        this.territory.Visible = false;
    }

    /// <summary>
    /// The checks run in priority order and the first match wins. A pet building resolves to Pet
    /// even if it is also a storage. An inventory whose storage type matches neither constant falls
    /// through to the later checks. A building that matches nothing becomes Craft if it has a
    /// non-empty job queue, and Context otherwise.
    /// </summary>
    public static LayoutType ResolveBuildingLayout(BuildingEntity baseConstruction)
    {
        if(baseConstruction.GetPet() != null)          { return LayoutType.Pet; }
        if(baseConstruction.IsTerritoryVeil)           { return LayoutType.ExpandTerritory; }
        if(baseConstruction.IsInventory)
        {
            var type = baseConstruction.GetStorageType();
            if(type == GameConstants.RAW_STORAGE_TYPE) { return LayoutType.RawStorage; }
            if(type == GameConstants.PRODUCT_STORAGE_TYPE) { return LayoutType.ProductStorage; }
        }
        if(baseConstruction.IsWorldTrade)              { return LayoutType.WorldTrade; }
        if(baseConstruction.IsVillageTrade)            { return LayoutType.VillageTrade; }
        if(baseConstruction.IsTradingCanoe)            { return LayoutType.TradePort; }
        if(baseConstruction.IsTimeControl)             { return LayoutType.TimeControl; }
        if(baseConstruction.IsChiefFale)               { return LayoutType.Achievements; }
        if(baseConstruction.IsCollections)             { return LayoutType.Collections; }
        if(baseConstruction.IsPetCollections)          { return LayoutType.PetCollections; }
        if(baseConstruction.IsCommunityFale)           { return LayoutType.Bazaar; }
        if(baseConstruction.IsTravel)                  { return LayoutType.WorldMap; }
        if(baseConstruction.IsChestAltar)              { return LayoutType.ChestsAltar; }
        if(baseConstruction.IsMauiChallenge)           { return LayoutType.MauiChallenge; }
        if(baseConstruction.IsVisiTraderPort)          { return LayoutType.VisitTraderPort; }
        if(baseConstruction.jobQueueInfo != null && baseConstruction.jobQueueInfo.size > 0)
        {
            return LayoutType.Craft;
        }
        return LayoutType.Context;
    }

    /// <summary>
    /// Tests each type on its own, with no priority between types. Empty, Context, ProfitContract,
    /// ConstructionContract and BuldingLock always return false. The storage cases compare the
    /// storage type to 1 and 2 without checking IsInventory.
    /// </summary>
    public static bool IsLayout(BuildingEntity building, LayoutType type)
    {
        switch (type)
        {
            case LayoutType.Craft:
                return building.jobQueueInfo != null && building.jobQueueInfo.size > 0;
            case LayoutType.TradePort:
                return building.IsTradingCanoe;
            case LayoutType.VillageTrade:
                return building.IsVillageTrade;
            case LayoutType.WorldTrade:
                return building.IsWorldTrade;
            case LayoutType.RawStorage:
                var rStorageType = building.GetStorageType();
                return rStorageType == 1;
            case LayoutType.ProductStorage:
                var pStorageType = building.GetStorageType();
                return pStorageType == 2;
            case LayoutType.Bazaar:
                return building.IsCommunityFale;
            case LayoutType.WorldMap:
                return building.IsTravel;
            case LayoutType.ChestsAltar:
                return building.IsChestAltar;
            case LayoutType.MauiChallenge:
                return building.IsMauiChallenge;
            case LayoutType.Achievements:
                return building.IsChiefFale;
            case LayoutType.ExpandTerritory:
                return building.IsTerritoryVeil;
            case LayoutType.Collections:
                return building.IsCollections;
            case LayoutType.PetCollections:
                return building.IsPetCollections;
            case LayoutType.Pet:
                return building.GetPet() != null;
            case LayoutType.VisitTraderPort:
                return building.IsVisiTraderPort;
            case LayoutType.TimeControl:
                return building.IsTimeControl;
        }

        return false;
    }
#endregion

    #region Inner classes

    /// <summary>
    /// Five flags on bits 0 to 4; only Visible sets the panel's own visibility, while the others
    /// choose which sections it contains.
    /// </summary>
    public class InfoBox
    {
        private const int VISIBLE_BIT     = 0;
        private const int NAME_BIT        = 1;
        private const int PROFIT_BIT      = 2;
        private const int EFFECT_BIT      = 3;
        private const int CONSTRUCTION_TIME_BIT = 4;

        protected Bit8 state;

        public InfoBox() {}

        public bool Visible { get { return state[VISIBLE_BIT]; } set { state[VISIBLE_BIT] = value; } }
        public bool Name    { get { return state[NAME_BIT]; } set { state[NAME_BIT] = value; } }
        public bool Profit  { get { return state[PROFIT_BIT]; } set { state[PROFIT_BIT] = value; } }
        public bool Effect  { get { return state[EFFECT_BIT]; } set { state[EFFECT_BIT] = value; } }
        public bool ConstructionTime  { get { return state[CONSTRUCTION_TIME_BIT]; } set { state[CONSTRUCTION_TIME_BIT] = value; } }

        public bool HasView { get { return state[VISIBLE_BIT] && state.value > 0; } }
        /// <summary>
        /// Visible and Name together are 1|2 = 3, so any higher bit makes the value greater. For
        /// example, Visible plus Name gives 3 and returns false, while Visible plus Profit gives
        /// 1+4 = 5 and returns true.
        /// </summary>
        public bool HasAnyExceptName { get { return state.value > ((1 << VISIBLE_BIT) | (1 << NAME_BIT)); } }

        public void Clear() { state.value = 0; }
    }

    /// <summary>
    /// Only Visible has a property; its value lives in bit 0.
    /// </summary>
    public class Territory
    {
        private const int VISIBLE_BIT = 0;
        private const int BUBBLE_BIT = 1;

        protected Bit8 state;

        public Territory() {}

        public bool Visible { get { return state[VISIBLE_BIT]; } set { state[VISIBLE_BIT] = value; } }

        public void Clear() { state.value = 0; }
    }

    /// <summary>
    /// Three flags on bits 0 to 2 for the context panel, its name label and its action buttons.
    /// </summary>
    public class ContextButtons
    {
        private const int VISIBLE_BIT = 0;
        private const int NAME_BIT    = 1;
        private const int BUTTONS_BIT =	2;

        protected Bit8 state;

        public ContextButtons() {}

        public bool Visible { get { return state[VISIBLE_BIT]; } set { state[VISIBLE_BIT] = value; } }
        public bool Name { get { return state[NAME_BIT]; } set { state[NAME_BIT] = value; } }
        public bool Buttons  { get { return state[BUTTONS_BIT]; } set { state[BUTTONS_BIT] = value; } }

        public bool HasView { get { return state[VISIBLE_BIT] && state.value > 0; } }
        /// <summary>
        /// Uses the same threshold of 3 as the info box, so here it is true only when the Buttons
        /// bit is set.
        /// </summary>
        public bool HasAnyExceptName { get { return state.value > ((1 << VISIBLE_BIT) | (1 << NAME_BIT)); } }

        public void Clear() { state.value = 0; }
    }

    #endregion
}

}
