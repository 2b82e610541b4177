namespace Brineria.Game
{
	/// <summary>
	/// IDs of the flows that the content config names so; 0 when no flow has the name.
	/// </summary>
	public static class FlowEvent
	{
		public static int Debug_ShowTutorialsSalih
		{
			get { return IdOf("Debug_ShowTutorialsSalih"); }
		}

		public static int Debug_HideTutorials1
		{
			get { return IdOf("Debug_HideTutorials1"); }
		}

		public static int Debug_TestSaveNew
		{
			get { return IdOf("Debug_TestSaveNew"); }
		}

		static int IdOf(string name)
		{
			foreach (var flow in GameData.Flows)
			{
				if (flow.Name == name)
					return flow.ID;
			}
			return 0;
		}
	}
}
