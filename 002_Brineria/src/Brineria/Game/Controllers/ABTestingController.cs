/*
 * Rebuilds the list of active A/B test groups whenever the remote resources update or the player
 * switches. Both events mark the resources dirty and call Validate. Validate parses the swrve
 * resource manager's tests into a pooled buffer and merges them into ActiveTests. It then runs
 * every group's actions with a reset group first. Finally it compares the result with the tests
 * stored on the player and emits CANCEL, APPLY or SWITCH events before replacing that stored list.
 */
using System;
using Brineria.Game.Events;
using Brineria.MVCS;
using Brineria.MVCS.Routing;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;
using BRARIMEX.ServiceLocation;

namespace Brineria.Game.Controllers {
  public class ABTestingController : IEventInjection, IInjectable, IService {
    /// <summary>
    /// Bit index DIRTY_SWRVE_RESOURCES is set by the constructor and by both event handlers. Only
    /// UpdateSwrveResources clears it.
    /// </summary>
    Bit8 flags;
    const int DIRTY_SWRVE_RESOURCES = 1;
    SwrveService swrve;
    SwrveABTestsParser swrveParser;
    ABTestGroup resetGroup;

    public ABTestingController() {
      flags[DIRTY_SWRVE_RESOURCES] = true;

      ActiveTests = new DynamicArray<ABTestGroup>();

      this.swrveParser = new SwrveABTestsParser();
    }

    public DynamicArray<ABTestGroup> ActiveTests { get; set; }

    public void InjectEvents(IEventDispatcher dispatcher) {
      dispatcher.Tie(SwrveResourceEvent.UPDATED, OnSwrveResourcesUpdated);
      dispatcher.Tie<Player>(PlayerEvents.SWITCH, OnPlayer);
    }

    public void Inject(IContext context) {
      context.AutoWire(ref swrve);
    }

    void OnPlayer(Player player) {
      if(player == null) {
        return;
      }

      flags[DIRTY_SWRVE_RESOURCES] = true;
      Validate();
    }

    void OnSwrveResourcesUpdated() {
      flags[DIRTY_SWRVE_RESOURCES] = true;

      Validate();
    }

    void Validate() {
      // Not ready at all
      if(GameService.ActivePlayer == null) { return; };

      // The flag is read before UpdateSwrveResources clears it. Every shown caller sets it first,
      // so this is true on each call that passes the player check.
      bool playerSwitched = flags[DIRTY_SWRVE_RESOURCES];

      DynamicArray<ABTestData> buffer = DynamicArray<ABTestData>.Lazy.Get();
      // ActiveTests is cleared on each pass and rebuilt from the freshly parsed buffer.
      ActiveTests.Clear();

      if(flags[DIRTY_SWRVE_RESOURCES]) {
        // Parse Swrve resource
        UpdateSwrveResources(buffer);
      }

      if(playerSwitched) {
        ABTestGroup.Union(ActiveTests, buffer);

        // Sorting all actions from tests
        // to call them in the right order
        for(int i = 0; i < ActiveTests.size; i++) {
          ABTestGroup group = ActiveTests.array[i];
          group.SortActions();
        }
        UpdateResources();

        DispatchEvents(GameService.ActivePlayer, buffer);
      }

      DynamicArray<ABTestData>.Lazy.Return(ref buffer);
    }

    void UpdateSwrveResources(DynamicArray<ABTestData> buffer) {
      flags[DIRTY_SWRVE_RESOURCES] = false;
      swrveParser.Parse(swrve.ResourceManager, buffer);
    }

    void UpdateResources() {
      // The reset group is created once and reused. Its single action includes only offers tagged
      // DEFAULT, so tests applied after it start from that base.
      if(resetGroup == null) {
        resetGroup = new ABTestGroup();
        resetGroup.name = "reset action";
        resetGroup.actions.Add(new OfferAction() {
          actionType = CollectionActionType.IncludeOnlyByTag,
          values = new DynamicArray<string>() { "DEFAULT" }
        });
      }

      // Always bring it forward
      ActiveTests.Remove(resetGroup);
      // Removing before inserting keeps a single copy of the reset group at index 0, so it
      // executes before every parsed group.
      ActiveTests.Insert(0, resetGroup);

      for(int i = 0; i < ActiveTests.size; i++) {
        ABTestGroup group = ActiveTests.array[i];
        group.Execute(GameService.Active);
      }
    }

    void DispatchEvents(Player player, DynamicArray<ABTestData> currentTests) {
      var storage = player.ABStats;

      // Check for cancelled tests
      for(int i = 0; i < storage.Active.size; i++) {
        var data = storage.Active.array[i];
        if(GetTest(currentTests, data.name) == null) {
          DispatchEvent(data, ABTestingEvent.CANCEL);
        }
      }

      for(int i = 0; i < currentTests.size; i++) {
        var test = currentTests.array[i];
        var previous = GetTest(storage.Active, test.name);

        if(previous == null) {
          DispatchEvent(test, ABTestingEvent.APPLY);
          continue;
        }

        if(previous.inControlGroup != test.inControlGroup) {
          DispatchEvent(test, ABTestingEvent.SWITCH);
        }
      }

      // The player's stored list becomes the current tests, so the next comparison runs against
      // this pass.
      storage.Active.Clear();
      storage.Active.AddRange(currentTests);
    }

    ABTestData GetTest(DynamicArray<ABTestData> buffer, string name) {
      for(int i = 0; i < buffer.size; i++) {
        var test = buffer.array[i];
        if(test.name == name) { return test; }
      }

      return null;
    }

    void DispatchEvent(ABTestData abTestData,
      EventTemplate<IPackObject> eventTemplate) {
      using(var pack = PackFactory.Get()) {
        foreach(var entry in abTestData.attributes) {
          // Keys and values are trimmed before they go into the pack, so padded attribute entries
          // become the same keys.
          string key = entry.Key.Trim();
          string value = entry.Value.Trim();

          pack[key] = value;
        }

        bool control = abTestData.inControlGroup;

        // control and variant are always opposite. A control-group test sends control "1" and
        // variant "0", and a variant test sends the reverse.
        pack["control"] = (control) ? "1" : "0";
        pack["variant"] = (control) ? "0" : "1";

        eventTemplate.Emit(pack);
      }
    }
  }
}
