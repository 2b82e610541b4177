namespace Brineria.Game.Data
{
	/// <summary>
	/// The outcome of checking a save.
	/// </summary>
	public enum TestStatus
	{
		None,
		Passed,
		Failed
	}
}
