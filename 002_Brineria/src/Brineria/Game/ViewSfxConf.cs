/*
 * Maps event names to sound effects using TextComparer.Default. Its Add method and its IEnumerable
 * implementation allow collection initializer syntax.
 */
using System.Collections.Generic;
using Brineria.Xml;
using BRARIMEX;
using Brineria.Game;

namespace Brineria.Game
{
	public class ViewSfxConf : System.Collections.IEnumerable
	{
		static ViewSfxConf()
		{
			Factory.Initialize(typeof(ViewSfxConf), () => new ViewSfxConf());
		}

		public readonly Dictionary<string,SfxEvent> sfxEvents;

		public ViewSfxConf()
		{
			sfxEvents = new Dictionary<string, SfxEvent>(TextComparer.Default);
		}

		public bool GetSfxEvent(string eventName, out SfxEvent sfxEvent)
		{
			// A null name returns false with a default event instead of throwing.
			if(eventName != null && sfxEvents.TryGetValue(eventName, out sfxEvent))
			{
				return true;
			}

			sfxEvent = default(SfxEvent);
			return false;
		}

		public void Add(string name, SfxEvent sfxEvent)
		{
			// Adding a name that is already present throws, as Dictionary.Add does.
			sfxEvents.Add(name, sfxEvent);
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return sfxEvents.GetEnumerator();
		}
	}
}
