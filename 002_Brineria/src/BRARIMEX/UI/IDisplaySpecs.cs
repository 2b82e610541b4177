/*
 * Read-only display facts: its DPI, whether it is mobile, and its Unity resolution.
 */
using UnityEngine;

namespace BRARIMEX.UI
{
	public interface IDisplaySpecs
	{
		int DeviceDPI { get; }
		bool IsMobile { get; }
		Resolution Resolution { get; }
	}
}
