/*
 * Holds a view type ID and registers a factory that creates empty instances.
 */
using Brineria.Xml;
using BRARIMEX;
using Brineria.Game;
using UnityEngine;

namespace Brineria.Game
{
	public class ViewConf
	{
		static ViewConf()
		{
			Factory.Initialize(typeof(ViewConf), () => new ViewConf());
		}

		public string viewTypeID;
	}
}
