/*
 * Static worker data: an ID, the coin price charged by PlayerStaff.BuyWorker, and two icon names.
 */
using Brineria.MVCS;

namespace Brineria.Game
{
    public class WorkerEntity : IHaveID
    {
        [ViewField]
        protected int id;

		[ViewField]
		protected int coinsPrice;

		/// <summary>
		/// Two slots: face icon at 0 and window icon at 1.
		/// </summary>
		[ViewField]
		protected string[] icons = new string[2];

		public WorkerEntity()
		{
		}

		public int ID
		{
			get { return id; }
			set { id = value; }
		}

		public int CoinsPrice
		{
			get { return coinsPrice; }
			set { coinsPrice = value; }
		}

		public string FaceIcon
		{
			get { return icons[0]; }
			set { icons[0] = value; }
		}

		public string WindowIcon
		{
			get { return icons[1]; }
			set { icons[1] = value; }
		}
	}
}
