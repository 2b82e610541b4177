/*
 * Per-player worker record holding the WorkerEntity ID, occupation status, a link to the owning
 * PlayerStaff, runtime stats and an optional occupied building. The entity is loaded lazily from
 * GameData.Workers and cached until WorkerID changes.
 */
using System;
using Brineria.Game.AI.Outfit.Runtime;
using Brineria.MVCS;
using BRARIMEX;

namespace Brineria.Game
{
	[Serializable]
	public class PlayerWorker : IHavePlayer
	{
		[ViewField]
		protected int workerID; // WorkerEntity ID

        [ViewField]
        protected OccupationStatus status;

		protected PlayerStaff staff;

		public RuntimeNpcStats RuntimeNpcStats = new RuntimeNpcStats();

		[ViewField]
		protected WorkerEntity entity;

		public PlayerWorker(PlayerStaff staff) : this(staff, null)
		{
		}

		public PlayerWorker(PlayerStaff staff, WorkerEntity entity)
		{
			if(staff == null)
			{
				// A staff is required, since Player reads through it.
				throw new ArgumentNullException("staff");
			}
			this.staff = staff;
			this.entity = entity;
			if(entity != null)
			{
				workerID = entity.ID;
			}
		}

		/// <summary>
		/// Actually it is WorkerEntity ID
		/// </summary>
		public int ID
		{
			get { return workerID; }
		}

		public int WorkerID
		{
			get { return workerID; }
			set
			{
				// The cached entity is dropped only when Property.Set reports a change.
				if(Property.Set(ref workerID, value))
				{
					entity = null;
				}
			}
		}

		public OccupationStatus Status
		{
            get { return status; }
		    // Plain setter; PlayerStaff changes status through UpdateWorkerStatus so that its
		    // count notifications are raised.
		    set { status = value; }
		}

		public PlayerBuilding OccupiedBuilding { get; set; }

		public WorkerEntity Entity
		{
			get { return entity ?? (entity = GameData.Workers.GetByID(workerID)); }
		}

        public Player Player { get { return staff.GetPlayer(); } }

        public PlayerStaff Staff { get { return staff; } }
    }
}
