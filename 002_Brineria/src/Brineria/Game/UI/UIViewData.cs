using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game.UI
{
	/// <summary>
	/// Named values of a view, raising a property change for each value set, and the commands its
	/// buttons run by name.
	/// </summary>
	[System.Serializable]
	public class UIViewData : PropertyCollection
	{
		private CommandContainer commands;

		public object GetObject(string name)
		{
			return this[name];
		}

		public void ClearCommands()
		{
			if (commands != null)
			{
				commands.Clear();
			}
		}

		public void SubmitCommand(NameKey32 key, ICommand command)
		{
			if (commands == null)
			{
				commands = new CommandContainer();
			}

			commands.Submit(key, command, true);
		}

		/// <summary>
		/// True when the command is there and ran.
		/// </summary>
		public bool TryExecuteAction(NameKey32 key)
		{
			return commands != null && commands.TryExecute(key) == 0;
		}

		public bool CanExecuteAction(NameKey32 key)
		{
			return commands != null && commands.CanExecute(key);
		}
	}
}
