// Stand-in for Cinema Director (Cinema Suite), plain: a cutscene only runs out its time.
namespace CinemaDirector
{
	public class RevertInfo
	{
	}
}
