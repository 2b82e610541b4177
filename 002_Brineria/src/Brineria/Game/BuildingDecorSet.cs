using System.Collections.Generic;

namespace Brineria.Game
{
	/// <summary>
	/// A named set of decor views.
	/// </summary>
	public class BuildingDecorSet : IHaveID, IHaveName
	{
		public string name;
		public List<string> decorNames;

		public int ID { get; set; }

		public string Name
		{
			get { return name; }
		}
	}
}
