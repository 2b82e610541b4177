using UnityEngine;
using System.Collections.Generic;
using Brineria;
using BRARIMEX.Extensions;

public class LevelUpMayorController : MonoBehaviour {
	public List<CrowdController> crowd;
	public List<Animator> striker;
    public GameObject strikeHammer;

	[Space (20)]

	public int animationCount;

	public List<Animator> dropItems;	//list of objects that will be affected by a potential item drop;

	Animator animator;
  LevelUpScene scene;

	void Awake() {
		animator = GetComponent<Animator>();
    scene = GetComponentInParent<LevelUpScene>();
	}

	void OnEnable() {
    var level = GameService.Active != null && GameService.Active.Player != null && GameService.Active.Player != null ? GameService.Active.Player.Level : 0;
    // Level 2 always plays animation 1; otherwise a random value from 1 to animationCount, or 1
    // when the count is zero or less.
    int index = level == 2 ? 1 : (animationCount > 0 ? (int)(UnityEngine.Random.value * animationCount) + 1 : 1);

		animator.SetInteger("animation", index);
	}

	public void Crowd(string state) {

		foreach(var c in crowd) {
			if(!c) continue;
			c.SetState (state);
		}
	}

    public void Hammer(string state) {
		if (!strikeHammer) return;

		switch(state) {

		    case "show":
				AlphaComponent.Fade(strikeHammer, 0, 1, 0.5f);
				break;

		    case "hide":
				AlphaComponent.Begin(strikeHammer, 0, 0.3f);
				break;
		}
	}

	public void Striker(string state) {
		// Every striker gets the same trigger name.
		if(striker == null || striker.Count == 0) return;

		striker.ForEach(a => a.SetTrigger(state));
	}

	public void Drop(int itemIndex) {
		if(dropItems == null) return;

		// An index outside the list, or a null entry, is ignored.
		var anim = dropItems.GetByIndex(itemIndex);
		if(anim == null) return;

		anim.SetBool("dropped", true);
	}

  /// <summary>
  /// This should be invoked at the end of level up panning, so we know all animations should have been finished by now.
  /// </summary>
	public void Finished() {
		if(scene) scene.Finished();
	}
}
