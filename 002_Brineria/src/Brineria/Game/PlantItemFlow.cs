/*
 * Turns a pointer ray over city buildings into launched contracts for the job held in
 * activeEntity. Initialize must run first: it resets the counters and sets a cap on launches from
 * the buildings that offer that job. Update finds collisions, then PlantInBuildings calls Plant on
 * each hit building, and the camera unlocks when that pass returns true. Plant may deposit the
 * price up front, launches the contract and ends the flow through ForceComplete once the cap is
 * used up, the next payment cannot be withdrawn or the price is short. Complete may then focus the
 * plot when nothing was launched.
 */
using UnityEngine;
using System.Collections.Generic;
using BRARIMEX.Collections;
using CityBuilder.Buildings.Data;
using Brineria.Game.Jobs;
using Brineria.Game.Commands;
using UI = Brineria.Game.UI;
using Brineria.Game.AI.Runtime;
using Promises;

namespace Brineria.Game
{
	internal sealed class PlantItemFlow : FlowBase
	{
		public GameEntity   activeEntity;
		
		/// <summary>
		/// Launches still allowed in this flow; Plant decrements it once per launched contract.
		/// </summary>
		int                 maxJobsCount;
		/// <summary>
		/// Contracts launched so far; Plant's focus and deal choices depend on whether it is still
		/// zero.
		/// </summary>
		int                 planted;
		
		/// <summary>
		/// Set by Plant when the price can neither be withdrawn nor paid automatically.
		/// </summary>
		bool                notEnoughResources;
		public PlayerBuilding relatedBuilding;
		
		
		
		public PlantItemFlow( FieldToolManager toolManager ) : base( toolManager )
		{
		}
		
		public override void Complete()
		{
		    base.Complete();
		
		    if( GameService.ActivePlayer.Tutorial.IsPrimaryTutorial() )
		    {
		        return;
		    }
		
		    // Only a flow with no shortage and a related building that launched nothing reaches
		    // the plot focus.
		    if( notEnoughResources == false 
		            && relatedBuilding != null 
		            && planted == 0 )
		    {
		        var job = activeEntity.AsJob();
		        // Applies only to jobs priced in exactly one item that are neither restoration nor
		        // destroy jobs; the plot is focused when the player holds none of that item.
		        if( job != null && job.price.Count == 1 && job.IsRestorationJob == false && job.IsDestroyJob == false )
		        {
		            var priceItem = job.price[ 0 ].entity;
		            var count     = GameService.ActivePlayer.Inventory.Count( priceItem );
		            if( count == 0 )
		            {
		                FocusOnPlot();
		            }
		        }
		    }
		}
		
		
		void FocusOnPlot()
		{
		    var placingBuilding = relatedBuilding.GetPlacingBuilding();
		    if( placingBuilding != null )
		    {
		        var focuser = placingBuilding.Focuser();
		        if( focuser != null )
		        {
		            focuser.Focus();
		        }
		    }
		}
		
		
		public override void Update( Ray ray )
		{
			if ( FindCollisions( ray ) == false )
				return;
			
			
			if ( PlantInBuildings() )
				UnlockCamera();
		}
		
		
		bool PlantInBuildings()
		{
			// This local shadows the planted field and ORs together the results of each Plant
			// call.
			var planted = false;
			if( buildings == null )
			{
				return true;
			}

			for( var i = 0; i < buildings.size; ++i )
			{
				planted |= Plant( buildings.array[ i ] );
				// Plant can end the flow, so the buildings collection is checked again after every
				// call.
				if( buildings == null )
				{
					break;
				}
				if( maxJobsCount <= 0 )
				{
					ForceComplete();
					return true;
				}
			}
			
			return planted;
		}


		public void Initialize()
		{
			notEnoughResources = false;
			planted            = 0;
			maxJobsCount       = 0;
			foreach( var element in GameService.ActivePlayer.City.Entity.buildings )
			{
				var pb = element.Value;
				if( pb == null )
				{
					continue;
				}
				if( pb.HasContract() )
				{
					continue;
				}
				var b = pb.Building;
				if( b == null )
				{
					continue;
				}
				if( b.GetContractJob( activeEntity ) != null )
				{
					maxJobsCount++;
				}
			}



			// No eligible building means no cap: with zero counted, launches are limited only by
			// resources.
			if( maxJobsCount == 0 )
			{
				maxJobsCount = int.MaxValue;
			}
		}


		/// <summary>
		/// Skipped buildings return true, and that also makes PlantInBuildings report true.
		/// </summary>
		bool Plant( UI.UIBuildingControl building )
		{
			if( building == null )
			{
				return true;	
			}

			var pb = building.PlayerBuilding;
			if( pb == null )
				return true;
			
			if( pb.HasContract() )
			{
				return true;
			}

			var player = pb.Player;
			if( player == null )
				return true;

			var bentity = pb.Building;
			if( bentity == null )
				return true;


			var bw            = building.BuildingWrapper;
            // Falls back to the destruction job of an auto-destruction building; the building is
            // used only when the job is the same reference as activeEntity.
            var contractJob   = bentity.GetContractJob( activeEntity ) ?? pb.GetDestructionJobFromAutoDestructionBuilding();

			if( contractJob != activeEntity )
				return true;

			var constructionGUI = this.toolManager.ConstructionTools;
			if( constructionGUI == null )
				return true;

			var contract = constructionGUI.CreateContract( pb, pb.ContractMaxLevel, contractJob );
			if ( contract == null )
	  			return true;
			
			DynamicArray<GameEntityCount> autopay = null;

			// Jobs allowed to start unpaid get their price deposited first, so the launch can
			// withdraw it.
			if ( FieldToolManager.AllowStartJobWithoutPaying(contractJob) )
			{
				autopay = DynamicArray<GameEntityCount>.Lazy.Get();
				autopay.AddRange( contractJob.price );
				player.Deposit( autopay, GameTransferGenesis.AdminOrTutorial, true );
			}
			
			bool             exit         = false;
			bool             pickStuff    = player.CanWithdraw( contractJob.price );
			var              focus        = building.Focuser;
          
			if( autopay != null || pickStuff )
			{
				if( constructionGUI.CanLaunchContract( contract ) && constructionGUI.LaunchContract(pb, contract) >= 0 )
				{
                    if( autopay != null )
                        DynamicArray<GameEntityCount>.Lazy.Return( ref autopay );

					var npc = pb.GetBoundPet();	
					if( npc != null && npc.HasView )
					{
						var param = new MecanimPlaybackParams()
						{
							actionType = "feed",
						};

						npc.animationPlayer.Queue( param ).AsPromise();
					}

					if( bw != null )
						bw.PlayTapEffect( true );

					
                    // Clearing autopay on success keeps the final withdraw from running; it runs
                    // only when the launch fails, taking the deposited price back.
                    DynamicArray<GameEntityCount>.Lazy.Return( ref autopay );
                    autopay     = null;
                    maxJobsCount--;
                    planted++;
					
					// With maxJobsCount at 1, this launch drops it to 0 and the flow ends; it also
					// ends when the next payment cannot be withdrawn.
					if( maxJobsCount <= 0 || contract.CanWithdraw( player ) < 0 )
					{
                        exit = true;
						
						if( ! player.Tutorial.IsPrimaryTutorial() && focus != null )
                        {
                            if( ! contractJob.IsDestroyJob && ! contractJob.IsRestorationJob )
								focus.Focus();
                        }
					}
				}
			}
			else
			{
				// Only the first shortfall opens an exchange deal, which launches the contract on
				// success; later shortfalls just focus the building.
				if( planted <= 0 )
				{
					new Exchange<PlantContractInfo>().Deal( contract ).Context( new PlantContractInfo() { contract = contract, bulding = pb} ).Success( ( ctx ) =>
					{
						constructionGUI.LaunchContract( ctx.bulding, ctx.contract );
					} ).ResolveNew();
				}
				else
				{
					if( ! player.Tutorial.IsPrimaryTutorial() && focus != null )
						focus.Focus();
				}
				
				notEnoughResources = true;
                exit               = true;
			}
			
			if( autopay != null )
			{
                player.Withdraw( autopay );
				DynamicArray<GameEntityCount>.Lazy.Return( ref autopay );
			}

			// Ending the flow returns false for this building.
			if ( exit )
			{
				ForceComplete();
				return false;
			}

	     	return planted > 0;
		}
	}

}
