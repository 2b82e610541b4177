// Stand-in for Cinema Director (Cinema Suite), plain: a cutscene only runs out its time.
using System;

namespace CinemaDirector
{
	public class CutsceneEventArgs : EventArgs
	{
	}
}
