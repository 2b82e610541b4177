namespace Brineria.Game
{
	/// <summary>
	/// The age entered in the age gate, in years.
	/// </summary>
	public struct DateOfBirthForm
	{
		public int years;
	}
}
