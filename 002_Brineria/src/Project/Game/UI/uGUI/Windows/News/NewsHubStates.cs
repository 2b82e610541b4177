namespace Project.Game.UI.uGUI.Windows.News
{
	/// <summary>
	/// The states of the news hub window, keyed by number in its state collection.
	/// </summary>
	public struct NewsHubStates
	{
		public static readonly NewsHubStates Loading = new NewsHubStates(0);
		public static readonly NewsHubStates Content = new NewsHubStates(1);

		private readonly int value;

		private NewsHubStates(int value)
		{
			this.value = value;
		}

		public static implicit operator int(NewsHubStates state)
		{
			return state.value;
		}
	}
}
