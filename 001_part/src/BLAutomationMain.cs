/*
 * Maps enum values to behaviour-tree and record-collection instances, and holds three float
 * records keyed by enum ids. InstantiateTree picks a concrete tree class for each TreeType. The
 * typed-agent overload hands any type it does not list to the IAgent overload.
 * InstantiateCollection builds BLAutomationC0 for NewCollection1. BLAutomationC0 answers Get and
 * Set for PlantCheckDone, HarvestCheckDone and NeedAimRecalculation itself, and passes every other
 * id to the collection given to its constructor.
 */
using Behave.Runtime;

public class BLAutomation {
	#region enums
	/// <summary>
	/// Values run from 24 to 81 with no gaps and do not overlap the other three enums in this
	/// class, which together use 1 to 21.
	/// </summary>
	public enum ActionType {
		AnyFulfilledTrades = 24,
		AutoclickerLogic = 25,
		Build = 26,
		BuildRandomBuilding = 27,
		CalculateTerritoryLackingResources = 28,
		CalculateTimeToSpeedup = 29,
		CanBuild = 30,
		CanBuildRandomBuilding = 31,
		CanResizeResourceStorage = 32,
		CanResizProductStorage = 33,
		CanStoreItem = 34,
		ClickOnLevelupWindow = 35,
		CollectAchievements = 36,
		CollectWorldDecor = 37,
		CreateActions = 38,
		DefineQuestAims = 39,
		DefineTradeAims = 40,
		FihishFulfilledTrade = 41,
		FindTerritoryToUnlock = 42,
		Harvest = 43,
		HasAchievement = 44,
		HasActions = 45,
		HasWorldDecor = 46,
		LevelupPlaying = 47,
		NeedsToBuild = 48,
		NeedToOpen = 49,
		Open = 50,
		Plant = 51,
		ProfLevelupResolve = 52,
		Quicksave = 53,
		ResetAutomation = 54,
		ResizeProductStorage = 55,
		ResizeResourceStorage = 56,
		ResolveCharOrderWidget = 57,
		ResolveChestsUI = 58,
		ResolveCollectionsWindow = 59,
		ResolveDialogWindow = 60,
		ResolveExchangeCollection = 61,
		ResolveLockedBuildingInfoWindow = 62,
		ResolveMauiChallengeWindow = 63,
		ResolveNotEnoughResources = 64,
		ResolveOfferWindow = 65,
		ResolveOpenChestUI = 66,
		ResolveStorageWindow = 67,
		ResolveTradingWindow = 68,
		SelectBuilding = 69,
		SelectRandomCollectContract = 70,
		SelectToOpen = 71,
		SelectVTCollectContract = 72,
		SelectVTStartContract = 73,
		ShouldCollectWorldDecor = 74,
		ShouldRecalculateAims = 75,
		Speedup = 76,
		TapOnFocusedBuilding = 77,
		TapOnFocusedDecor = 78,
		TestStartContract = 79,
		UnlockTerritory = 80,
		Unknown = 81
	}

	public enum CollectionType {
		NewCollection1 = 20,
		Unknown = 21
	}

	/// <summary>
	/// These numbers are the integer ids that BLAutomationC0.Get and Set switch on, so changing one
	/// changes which record a caller's id reaches.
	/// </summary>
	public enum RecordType {
		HarvestCheckDone = 16,
		PlantCheckDone = 17,
		NeedAimRecalculation = 18,
		Unknown = 19
	}

	/// <summary>
	/// Unknown (15) has no case in either InstantiateTree overload, so asking for it yields null.
	/// </summary>
	public enum TreeType {
		Simple = 1,
		CollectContract = 2,
		StartContract = 3,
		ShouldCollectContracts = 4,
		ShouldStartContract = 5,
		VillageTrades = 6,
		Build = 7,
		OpenBuildings = 8,
		LevelUp = 9,
		VTActions = 10,
		Windows = 11,
		WorldDecorCollection = 12,
		Storage = 13,
		TerritoryUnlock = 14,
		Unknown = 15
	}
	#endregion

	#region definitions
	private static RecordType[] er = new RecordType[] {
	};

	#endregion

	/// <summary>
	/// Forwards with a null collection, so trees built through this overload always receive null
	/// for it.
	/// </summary>
	public static Tree InstantiateTree(TreeType treeType, BAAutomation_BLAutomation agent) {
		return InstantiateTree(treeType, agent, null);
	}
	/// <summary>
	/// Each listed TreeType maps to the same class as in the IAgent overload; only the order of the
	/// cases differs.
	/// </summary>
	public static Tree InstantiateTree(TreeType treeType, BAAutomation_BLAutomation agent, ICollection collection) {
		switch (treeType) {
		case TreeType.Simple:
			return new BTAutomationT0(agent, collection);
		case TreeType.CollectContract:
			return new BTAutomationT1(agent, collection);
		case TreeType.StartContract:
			return new BTAutomationT2(agent, collection);
		case TreeType.VillageTrades:
			return new BTAutomationT5(agent, collection);
		case TreeType.ShouldCollectContracts:
			return new BTAutomationT3(agent, collection);
		case TreeType.ShouldStartContract:
			return new BTAutomationT4(agent, collection);
		case TreeType.Build:
			return new BTAutomationT6(agent, collection);
		case TreeType.OpenBuildings:
			return new BTAutomationT7(agent, collection);
		case TreeType.LevelUp:
			return new BTAutomationT8(agent, collection);
		case TreeType.VTActions:
			return new BTAutomationT9(agent, collection);
		case TreeType.WorldDecorCollection:
			return new BTAutomationT11(agent, collection);
		case TreeType.Windows:
			return new BTAutomationT10(agent, collection);
		case TreeType.Storage:
			return new BTAutomationT12(agent, collection);
		case TreeType.TerritoryUnlock:
			return new BTAutomationT13(agent, collection);
		default:
			// Any unlisted value, such as Unknown (15), goes to the IAgent overload without the
			// collection argument; that overload has no case for it either, so the result is null.
			return BLAutomation.InstantiateTree(treeType, (IAgent) agent);
		}
	}
	public static Tree InstantiateTree(TreeType treeType, IAgent agent) {
		return InstantiateTree(treeType, agent, null);
	}
	/// <summary>
	/// Returns null rather than throwing for any TreeType without a case, so callers must check the
	/// result.
	/// </summary>
	public static Tree InstantiateTree(TreeType treeType, IAgent agent, ICollection collection) {
		switch (treeType) {
		case TreeType.Simple:
			return new BTAutomationT0(agent, collection);
		case TreeType.CollectContract:
			return new BTAutomationT1(agent, collection);
		case TreeType.StartContract:
			return new BTAutomationT2(agent, collection);
		case TreeType.ShouldCollectContracts:
			return new BTAutomationT3(agent, collection);
		case TreeType.ShouldStartContract:
			return new BTAutomationT4(agent, collection);
		case TreeType.VillageTrades:
			return new BTAutomationT5(agent, collection);
		case TreeType.Build:
			return new BTAutomationT6(agent, collection);
		case TreeType.OpenBuildings:
			return new BTAutomationT7(agent, collection);
		case TreeType.LevelUp:
			return new BTAutomationT8(agent, collection);
		case TreeType.VTActions:
			return new BTAutomationT9(agent, collection);
		case TreeType.Windows:
			return new BTAutomationT10(agent, collection);
		case TreeType.WorldDecorCollection:
			return new BTAutomationT11(agent, collection);
		case TreeType.Storage:
			return new BTAutomationT12(agent, collection);
		case TreeType.TerritoryUnlock:
			return new BTAutomationT13(agent, collection);
		default:
			return null;
		}
	}

	public static ICollection InstantiateCollection(CollectionType collectionType) {
		return InstantiateCollection(collectionType, null);
	}
	/// <summary>
	/// Only NewCollection1 (20) builds a collection, and the given fallback becomes the target for
	/// ids the new collection does not hold; Unknown returns null.
	/// </summary>
	public static ICollection InstantiateCollection(CollectionType collectionType, ICollection fallbackCollection) {
		switch (collectionType) {
		case CollectionType.NewCollection1:
			return new BLAutomationC0(fallbackCollection);
		default:
			return null;
		}
	}
}

/// <summary>
/// Holds three float records itself and routes every other id to the collection passed to the
/// constructor.
/// </summary>
internal class BLAutomationC0 : ICollection {
	/// <summary>
	/// Receives Get and Set for any id outside the three records; it may be null, which the Get and
	/// Set defaults handle.
	/// </summary>
	private ICollection fc;

	public BLAutomationC0(ICollection c) { fc = c; }

	private static BLAutomation.RecordType[] sr = new BLAutomation.RecordType[] {
		BLAutomation.RecordType.PlantCheckDone,
		BLAutomation.RecordType.HarvestCheckDone,
		BLAutomation.RecordType.NeedAimRecalculation
	};

	#region get/set

	/// <summary>
	/// Optional per-record hooks: a non-null G field replaces reading the matching F field, and a
	/// non-null S field replaces writing it. Index 1 is PlantCheckDone, 0 is HarvestCheckDone and 2
	/// is NeedAimRecalculation.
	/// </summary>
	private GetForward G1;
	private SetForward S1;
	private GetForward G0;
	private SetForward S0;
	private GetForward G2;
	private SetForward S2;
	/// <summary>
	/// Stored values start at 0f, so Get(17) with no G1 returns 0 until Set(17, f) stores something
	/// else.
	/// </summary>
	private float F1;
	private float F0;
	private float F2;
	/// <summary>
	/// A getter hook, when set, is passed this collection and the record id and supplies the
	/// result. Ids outside the three records return fc.Get(id), or -1 when fc is null; for example,
	/// Get(99) with no fallback gives -1.
	/// </summary>
	public float Get(int id) {
		switch (id) {
		case (int) BLAutomation.RecordType.PlantCheckDone: return G1!=null?G1((ICollection) this, (int) BLAutomation.RecordType.PlantCheckDone):F1;
		case (int) BLAutomation.RecordType.HarvestCheckDone: return G0!=null?G0((ICollection) this, (int) BLAutomation.RecordType.HarvestCheckDone):F0;
		case (int) BLAutomation.RecordType.NeedAimRecalculation: return G2!=null?G2((ICollection) this, (int) BLAutomation.RecordType.NeedAimRecalculation):F2;
		default: return fc!=null?fc.Get(id):-1;
		}
	}
	/// <summary>
	/// With a setter hook present, its result is returned and the stored float is left unchanged.
	/// Without one, the value is stored and true returned; for example, Set(16, 1f) with S0 null
	/// sets F0 to 1. Unknown ids return false when fc is null.
	/// </summary>
	public bool Set(int id, float f) {
		switch (id) {
		case (int) BLAutomation.RecordType.PlantCheckDone: if (S1!=null) return S1((ICollection) this, (int) BLAutomation.RecordType.PlantCheckDone, f); F1 = f; return true;
		case (int) BLAutomation.RecordType.HarvestCheckDone: if (S0!=null) return S0((ICollection) this, (int) BLAutomation.RecordType.HarvestCheckDone, f); F0 = f; return true;
		case (int) BLAutomation.RecordType.NeedAimRecalculation: if (S2!=null) return S2((ICollection) this, (int) BLAutomation.RecordType.NeedAimRecalculation, f); F2 = f; return true;
		default: return fc!=null && fc.Set(id, f);
		}
	}
	#endregion
}
