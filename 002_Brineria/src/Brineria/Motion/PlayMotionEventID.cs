/*
 * Byte codes for pointer events that play a motion, grouped in tens by kind, with Any at 255.
 */
namespace Brineria.Motion
{
    public enum PlayMotionEventID : byte
    {           
		None        = 0,
        PointerEnter= 10,
        PointerExit = 11,
        PointerOver	= 12,

        PointerDown	= 20,
        PointerUp	= 21,
        PointerPress= 22,

        PointerClick= 30,
        
        Any			= 255
    }
}
