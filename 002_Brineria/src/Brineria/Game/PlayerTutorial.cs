/*
 * Tracks which tutorials a player has finished and which intros were played. The set of finished
 * tutorial IDs stays null until the first completion, and every query treats null as nothing
 * finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brineria.Game.Events;
using Brineria.Game.Quests;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;
using Component = Brineria.Game.Player.Component;

namespace Brineria.Game
{
	public class PlayerTutorial : Player.Component
	{
		protected DynamicArray<string> playedIntro;
		protected HashSet<int> completeTutorials;

		public int lockedContractCount = 0;

		public PlayerTutorial(Player player) : base(player)
		{
		}

		public HashSet<int> CompleteTutorials
		{
			get { return completeTutorials; }
			set { completeTutorials = value; }
		}

		public DynamicArray<string> PlayedIntro
		{
			get { return playedIntro; }
			set { playedIntro = value; }
		}

		public DynamicArray<string> LazyPlayedIntro
		{
			get { return playedIntro ?? (playedIntro = new DynamicArray<string>()); }
		}

		public bool IsTutorialComplete(int tutorialID)
		{
			return completeTutorials != null && completeTutorials.Contains(tutorialID);
		}

		public void SetTutorialComplete(int tutorialID, bool isComplete = true)
		{
			if(isComplete)
			{
				if(completeTutorials == null)
				{
					completeTutorials = new HashSet<int>();
				}

				// Each completion call clears the intent task and emits the event, even when the
				// ID was already in the set.
				completeTutorials.Add(tutorialID);
				IntentService.Task = null;
				Context.Game.Emit(new CompleteTutorialEvent{tutorialID = tutorialID});
			} else if (completeTutorials != null)
			{
				completeTutorials.Remove(tutorialID);
			}
		}

		public bool IsPrimaryTutorial()
		{
			// True until the Primary tutorial is marked complete; LockContractCompletion returns
			// the same value.
			return !IsTutorialComplete(PlayerTutorialID.Primary);
		}

		public bool LockContractCompletion()
		{
			return IsPrimaryTutorial();
		}

	}
}
