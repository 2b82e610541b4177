namespace Brineria.Game.Analytics
{
	/// <summary>
	/// A value a route adds to its event: its name, the expression that gives it, and its type
	/// ("int" or "string").
	/// </summary>
	public class RouteInfoAttribute
	{
		public string name;
		public string expression;
		public string type;
	}
}
