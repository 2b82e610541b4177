/*
 * Extension helpers around NPCs and their behavior descriptions. Query methods read the current
 * behavior held by the NPC's BehaviorController and report its state. SetFlow and ApplyFakeFlow
 * queue a description and apply it at once, while SetDefaultWandering only queues one. The view
 * helpers ask the NpcCityManager from the service locator to spawn or despawn and return small
 * integer status codes, and the remaining methods classify NPCs by runtime type, creature
 * classifier or professional id.
 */
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Buildings.Data;
using Brineria.Data;
using Brineria.Game.AI;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Outfit.Runtime;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Jobs;
using Brineria.Game.UI;
using BRARIMEX;
using BRARIMEX.ServiceLocation;
using UnityEngine;
using System.Collections;
using CityBuilder;

namespace Brineria.Game
{
	public static class NpcExtensions
	{
		/// <summary>
		/// Null-safe; checks the State value, not the description type.
		/// </summary>
		public static bool IsDragged( this BehaviorActionDescription actionDescription )
		{
			return actionDescription != null && actionDescription.State == NpcBehaviorState.Dragged;
		}

		/// <summary>
		/// Reads the drag type from DraggingBehaviorDescription only when the state is Dragged;
		/// otherwise returns None.
		/// </summary>
		public static NpcDragType DragType( this BehaviorActionDescription actionDescription ) {
			return IsDragged( actionDescription ) ? ( actionDescription as DraggingBehaviorDescription ).type : NpcDragType.None;
		}


		/// <summary>
		/// Only queues the generated wandering description; it takes effect at the controller's
		/// next ApplyNextBehavior.
		/// </summary>
		public static AutonomousBehaviorDescription SetDefaultWandering( this RuntimeNpc runtimeNpc )
		{
			var runtimeBehaviourMgr = Services.Get<NPCBehaviorManager>();
			var actionDescription = runtimeBehaviourMgr.GenerateAutonomousDescription( runtimeNpc );
			runtimeNpc.BehaviorController.SetNextBehavior( actionDescription );
			return actionDescription;
		}

		/// <summary>
		/// Queues and applies at once; when the controller has LockBehaviorSwitching set, the flow
		/// stays queued and the current behavior keeps running.
		/// </summary>
		public static void SetFlow( this RuntimeNpc runtimeNpc, FlowFocusObject flowFocusObject )
		{
			if( runtimeNpc == null )
			{
				Debug.LogError( "Unable to set flow behavior because runtime npc is null" );
				return;
			}

			if( runtimeNpc.BehaviorController == null )
			{
				Debug.LogError( "Unable to set flow behavior because either behaviour controller is null" );
				return;
			}

			var actionDescription = new FlowBehaviorDescription() { flowFocusObject = flowFocusObject};
			runtimeNpc.BehaviorController.SetNextBehavior( actionDescription );
			runtimeNpc.BehaviorController.ApplyNextBehavior();	  
		}

		/// <summary>
		/// Same queue-and-apply sequence as SetFlow, with a fake flow description and no null
		/// checks.
		/// </summary>
		public static void ApplyFakeFlow(this RuntimeNpc runtimeNpc)
		{
			var actionDescription = new FakeFlowBehaviorDescription();
			runtimeNpc.BehaviorController.SetNextBehavior( actionDescription );
			runtimeNpc.BehaviorController.ApplyNextBehavior();
		}

		/// <summary>
		/// Returns -1 for a null NPC, 1 when a view already exists, -2 when no NpcCityManager is
		/// registered, 0 when SpawnView succeeds and -3 when it fails.
		/// </summary>
		public static int TrySpawnView( this RuntimeNpc runtimeNpc )
		{
			if( runtimeNpc == null ) {
				return -1;
			}
			if( runtimeNpc.HasView ) {
				return 1;
			}
			var npcCityManager = Services.Get<NpcCityManager>();
			if( npcCityManager == null ) {
				return -2;
			}
			return npcCityManager.SpawnView( runtimeNpc ) ? 0 : -3;
		}


		/// <summary>
		/// Same codes as TrySpawnView plus -4 for a professional whose model has BlockSpawn set;
		/// the block is checked after the manager lookup, so a missing manager still gives -2.
		/// </summary>
		public static int TrySilentSpawnView(this RuntimeNpc runtimeNpc)
		{
			if( runtimeNpc == null ) {
				return(-1);
			}
			if( runtimeNpc.HasView ) {
				return(1);
			}
			var npcCityManager = Services.Get<NpcCityManager>();
			if( npcCityManager == null ) {
				return(-2);
			}
			if( runtimeNpc is RuntimeProfessional )
			{
				if((runtimeNpc as RuntimeProfessional).model.BlockSpawn )
				{
					return -4;
				}
			}
			return npcCityManager.DoSilentSpawn( runtimeNpc ) ? 0 : -3;
		}


		/// <summary>
		/// Returns 1 when there is no view to remove; otherwise 0 once DespawnView has been called,
		/// since its result is not checked.
		/// </summary>
		public static int TryDespawnView( this RuntimeNpc runtimeNpc )
		{
			if( runtimeNpc == null ) {
				return -1;
			}
			if( !runtimeNpc.HasView ) {
				return 1;
			}
			var npcCityManager = Services.Get<NpcCityManager>();
			if( npcCityManager == null ) {
				return -2;
			}
			npcCityManager.DespawnView( runtimeNpc );
			return 0;
		}

		public static CreatureEntity GetCreatureEntity( this SpecialCitizen model )
		{
			var npcEntityTools = NpcEntityTools.Mono;
			return npcEntityTools.Get( model );
		}

		public static CreatureEntity GetCreatureEntity( this PlayerProf model )
		{
			var npcEntityTools = NpcEntityTools.Mono;
			return npcEntityTools.Get( model );
		}

		/// <summary>
		/// True only for a SpecialCitizen classifier with identifierID 2; a missing entity or
		/// classifier gives false. IsMayor and IsConstructionWorker follow the same pattern with
		/// ids 1 and 4.
		/// </summary>
		public static bool IsBusinessman(this SpecialCitizen model)
		{
			var entity = GetCreatureEntity(model);
			if(entity == null)
				return false;
			var classifier = entity.creatureClassifier;
			if( classifier == null )
				return false;
			return classifier.creatureSubtype == CreatureSubtype.SpecialCitizen	&& classifier.identifierID == 2;
		}

		/// <summary>
		/// Compares the entity ID with the heroine constant and checks each link for null;
		/// IsBrineria compares the model's ProfId with the same constant instead.
		/// </summary>
		public static bool IsHeroine(this RuntimeNpc npc)
		{
			var prof = npc as RuntimeProfessional;
			return prof != null && prof.model != null && prof.model.Entity != null && prof.model.Entity.ID == GameConstants.HEROINE_PROF_ID;
		}

		public static bool IsMayor(this SpecialCitizen model)
		{
			var entity = GetCreatureEntity(model);
			if(entity == null)
				return false;
			var classifier = entity.creatureClassifier;
			if( classifier == null )
				return false;
			return classifier.creatureSubtype == CreatureSubtype.SpecialCitizen	&& classifier.identifierID == 1;
		}

		public static bool IsConstructionWorker( this SpecialCitizen model )
		{
			var entity = GetCreatureEntity( model );
			if( entity == null )
				return false;
			var classifier = entity.creatureClassifier;
			if( classifier == null )
				return false;
			return classifier.creatureSubtype == CreatureSubtype.SpecialCitizen && classifier.identifierID == 4;
		}

		/// <summary>
		/// Each null link in the chain gives false; only the Flow state counts. IsDriving and
		/// IsWandering follow the same pattern for their states.
		/// </summary>
		public static bool InFlow( this RuntimeNpc runtimeNpc )
		{
			if( runtimeNpc == null ) {
				return false;
			}
			if( runtimeNpc.BehaviorController == null ) {
				return false;
			}
			if( runtimeNpc.BehaviorController.CurrentBehavior == null ) {
				return false;
			}
			return runtimeNpc.BehaviorController.CurrentBehavior.State == NpcBehaviorState.Flow;
		}

		public static bool IsDriving( this RuntimeNpc runtimeNpc )
		{
			if( runtimeNpc == null ) {
				return false;
			}
			if( runtimeNpc.BehaviorController == null ) {
				return false;
			}
			if( runtimeNpc.BehaviorController.CurrentBehavior == null ) {
				return false;
			}
			return runtimeNpc.BehaviorController.CurrentBehavior.State == NpcBehaviorState.Driving;
		}

		/// <summary>
		/// Tests the description type, so a Dragged state on any other description type is not
		/// counted, unlike the description-level IsDragged, which tests State.
		/// </summary>
		public static bool IsDragged( this RuntimeNpc runtimeNpc )
		{
			if( runtimeNpc == null ) {
				return false;
			}
			if( runtimeNpc.BehaviorController == null ) {
				return false;
			}
			if( !( runtimeNpc.BehaviorController.CurrentBehavior is DraggingBehaviorDescription ) )  {
				return false;
			}
			return true;
		}

		public static bool IsWandering( this RuntimeNpc runtimeNpc )
		{
			if( runtimeNpc == null ) {
				return false;
			}
			if( runtimeNpc.BehaviorController == null ) {
				return false;
			}
			if( runtimeNpc.BehaviorController.CurrentBehavior == null ) {
				return false;
			}
			return runtimeNpc.BehaviorController.CurrentBehavior.State == NpcBehaviorState.Autonomous;
		}

		/// <summary>
		/// Checks run in order: pick-up allowed, not driving, no drag in progress, professional not
		/// busy, not a special citizen. An NPC without a view then passes, and one with a view
		/// passes unless it is despawning.
		/// </summary>
		public static bool CanBeDragged( this RuntimeNpc runtimeNpc )
		{
			if( !runtimeNpc.AllowPickUp )
				return false;
			if( runtimeNpc.IsDriving() )
				return false;
			var humanoid = runtimeNpc.humanoid;
			if( humanoid != null && humanoid.DragState != NpcDragState.None )
				return false;
			var runtimeProfessional = runtimeNpc as RuntimeProfessional;
			if( runtimeProfessional != null && runtimeProfessional.model.OccupationStatus == OccupationStatus.Busy )
				return false;
			if(runtimeNpc is RuntimeSpecialCitizen)
				return false;

			if( !runtimeNpc.HasView )
				return true;

			return runtimeNpc.humanoid.IsDespawning? false : true;
		}

		/// <summary>
		/// Only RuntimeSpecialCitizen instances are classified; other types return false.
		/// </summary>
		public static bool IsConstructionWorker( this RuntimeNpc runtimeNpc )
		{
			var runtimeSpecialCitizen = runtimeNpc as RuntimeSpecialCitizen;
			if( runtimeSpecialCitizen == null ) {
				return false;
			}
			var model = runtimeSpecialCitizen.model;
			return model.IsConstructionWorker();
		}

		/// <summary>
		/// Any RuntimeTransport counts, with no further check.
		/// </summary>
		public static bool IsBoat( this RuntimeNpc runtimeNpc )
		{
			var runtimeTransport = runtimeNpc as RuntimeTransport;
			if( runtimeTransport == null ) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Only professionals can match; the id is compared with the fixed value 430.
		/// </summary>
		public static bool IsAnimal( this RuntimeNpc runtimeNpc ) {
			var professional = runtimeNpc as RuntimeProfessional;
			if( professional == null ) {
				return false;
			}
			return professional.model.ProfId == 430;
		}

		public static bool IsPet( this RuntimeNpc runtimeNpc )
		{
			return runtimeNpc is RuntimePet;
		}

		public static bool IsBrineria( this RuntimeNpc runtimeNpc )
		{
			var professional = runtimeNpc as RuntimeProfessional;
			if( professional == null ) {
				return false;
            }
			var model = professional.model;
			return model.ProfId == GameConstants.HEROINE_PROF_ID;
        }

		public static bool IsTui( this RuntimeNpc runtimeNpc )
		{
			var professional = runtimeNpc as RuntimeProfessional;
			if( professional == null ) {
				return false;
            }
			var model = professional.model;
			return model.ProfId == GameConstants.TUI_PROF_ID;
        }

		public static bool IsMaui( this RuntimeNpc runtimeNpc )
		{
			var professional = runtimeNpc as RuntimeProfessional;
			if( professional == null ) {
				return false;
            }
			var model = professional.model;
			return model.ProfId == GameConstants.MAUI_PROF_ID;
        }

		public static bool IsHeiHei( this RuntimeNpc runtimeNpc )
		{
			var professional = runtimeNpc as RuntimeProfessional;
			if( professional == null ) {
				return false;
            }
			var model = professional.model;
			return model.ProfId == GameConstants.HEIHEI_PROF_ID;
        }

		public static bool IsHungryGuy( this RuntimeNpc runtimeNpc )
		{
			var professional = runtimeNpc as RuntimeProfessional;
			if( professional == null ) {
				return false;
            }
			var model = professional.model;
			return model.ProfId == GameConstants.HUNGRY_GUY_PROF_ID;
        }

		public static bool IsTamatoa( this RuntimeNpc runtimeNpc )
		{
			var professional = runtimeNpc as RuntimeProfessional;
			if( professional == null ) {
				return false;
            }
			var model = professional.model;
			return model.ProfId == GameConstants.TAMATOA_PROF_ID;
        }

		public static bool IsSina( this RuntimeNpc runtimeNpc )
		{
			var professional = runtimeNpc as RuntimeProfessional;
			if( professional == null ) {
				return false;
            }
			var model = professional.model;
			return model.ProfId == GameConstants.SINA_PROF_ID;
        }

		/// <summary>
		/// The filter is lazy, so the result reflects behaviors at the time it is enumerated; the
		/// placing building is compared with ==.
		/// </summary>
		public static IEnumerable<RuntimeNpc> GetConstructionWorkers( this IPlacingBuilding placingBuilding )
		{
			var npcManager = Services.Get<NpcManager>();
			return npcManager.GetSpecialCitizens()
				.Where( x =>
				{
				// npc cannot be ghost
				if( !x.HasView )
						return false;
					var constructionBehaviorDescription = x.BehaviorController.CurrentBehavior as ConstructionBehaviorDescription;
					if( constructionBehaviorDescription == null ) {
						return false;
					}
					if( constructionBehaviorDescription.placingBuilding == placingBuilding ) {
						return true;
					}
					return false;
				} );
		}

		/// <summary>
		/// Any of three conditions returns false: a camera block for CameraBlockFlags.All, a
		/// visible blocker window, or a HUD whose layout is not Main. A missing HUD window does not
		/// block.
		/// </summary>
		public static bool CanInteractWithNpc()
		{
			if(CameraControl.Mono.HasBlock(CameraBlockFlags.All))
			{
				return false;
			}
			if( WindowService.BlockerWindowVisible() )
				return false;
			var window = WindowService.HUDWindow;
			if( window != null && window.Layout != global::Brineria.Game.UI.uGUI.Windows.HUDWindow.Layout.Main )
				return false;
			return true;
		}
	}
}
