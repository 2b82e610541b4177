/*
 * Handler that receives the disposed source and a flag for the disposing call.
 */
namespace BRARIMEX
{
	public delegate void DisposeEventHandler<T>(T source, bool disposing);
}
