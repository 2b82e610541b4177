/*
 * Named GameObject links with an Initialize step.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Brineria.UI
{
	public interface IUILinks
	{
		IDictionary<string, GameObject> Links {get; set;}

		void Initialize();
	}
}
