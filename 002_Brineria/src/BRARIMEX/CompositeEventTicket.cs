namespace BRARIMEX
{
	/// <summary>
	/// One awaited part of a CompositeEvent; only its first Finished counts.
	/// </summary>
	public class CompositeEventTicket
	{
		protected CompositeEvent owner;

		public CompositeEventTicket(CompositeEvent owner)
		{
			this.owner = owner;
		}

		public void Finished()
		{
			if (owner == null)
				return;

			var composite = owner;
			owner = null;
			composite.Finish();
		}
	}
}
