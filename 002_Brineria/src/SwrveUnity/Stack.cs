namespace SwrveUnity
{
	/// <summary>
	/// Selects the regional server stack.
	/// </summary>
	public enum Stack
	{
		US, // Swrve US Stack
		EU // Swrve EU Stack
	}
}
