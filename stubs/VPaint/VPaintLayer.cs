// Stand-in for VPaint (Valkyrie Entertainment), plain.
namespace Valkyrie.VPaint
{
	public class VPaintLayer
	{
	}
}
