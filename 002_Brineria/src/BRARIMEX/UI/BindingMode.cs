namespace BRARIMEX.UI
{
	/// <summary>
	/// Specifies how data binding should work between nodes.
	/// </summary>
	public enum BindingMode : byte
	{
		/// <summary>
		/// Default value - the data bind should have it's mode specified at a later time
		/// or the default data binding mode should be used.
		/// </summary>
		Default = 0,

		/// <summary>
		/// Specifies that data binding should only occur once on update.
		/// </summary>
		OneTime = 1,

		/// <summary>
		/// Specifies that data binding should with automatically update the target when the source changes.
		/// </summary>
		OneWay = 2,

		/// <summary>
		/// Specifies that when the target node changes, data binding will automatically update the source.
		/// </summary>
		OneWayToSource = 3,

		/// <summary>
		/// Specifies that data should be automatically synchronized between both the source and target, such
		/// that whenever the source changes, so does the target.  Whenever the target changes, so does the source.
		/// </summary>
		TwoWay = 4
	}
}
