// Stand-in for java.util.UUID (a Java-style port), plain.
namespace java.util
{
	public sealed class UUID
	{
		public static class Consts
		{
		}
	}
}
