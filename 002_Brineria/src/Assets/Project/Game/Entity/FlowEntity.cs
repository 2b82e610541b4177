using BRARIMEX.Serialization;

namespace Assets.Project.Game.Entity
{
	/// <summary>
	/// A scripted flow as configured: what kind, which action runs it, and its named parameters.
	/// </summary>
	public class FlowEntity
	{
		public int id;
		public string name;
		public FlowType flowType;
		public string action;
		public IPackObject keyValuePairs;

		public int ID
		{
			get { return id; }
		}

		public string Name
		{
			get { return name; }
		}
	}
}
