namespace Brineria.Game.Routing
{
	/// <summary>
	/// What the player entered in the age check: their age in years.
	/// </summary>
	public class DateOfBirthForm
	{
		public int years;
	}
}
