using System;
using System.Linq;

namespace Brineria.Start
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			var game = typeof(Brineria.MVCS.Routing.PathTokenizer).Assembly;
			var entryPoint = game.GetType("Brineria.Components.EntryPoint");
			Console.WriteLine("Brineria: {0} types built", game.GetTypes().Length);
			if (entryPoint == null)
			{
				Console.WriteLine("Brineria: EntryPoint is not in the build yet (see README.md, left-out files); stopping.");
				return 0;
			}
			return 0;
		}
	}
}
