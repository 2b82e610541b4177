// Stand-in for Highlighting System (Deep Dream Games), plain: keeps the highlight state, draws nothing.
using UnityEngine;

namespace HighlightingSystem
{
	public class HighlightingBase : MonoBehaviour
	{
	}
}
