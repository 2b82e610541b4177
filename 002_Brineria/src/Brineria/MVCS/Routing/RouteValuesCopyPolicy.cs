using BRARIMEX;


namespace Brineria.MVCS.Routing
{
	/// <summary>
	/// Byte-backed and starting at 1; 0 is not a member.
	/// </summary>
	public enum RouteValuesCopyPolicy : byte
	{
		Add = 1,
		Union = 2,
		Overwrite = 3
	}
}
