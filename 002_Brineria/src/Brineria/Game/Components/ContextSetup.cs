/*
 * Starts the application domain from the type named in typeName on Awake, unless an app already
 * runs or the name does not resolve.
 */
using System;
using UnityEngine;
using Brineria;
using Brineria.MVCS;

namespace Brineria.Game.Components {
	/*
	 * Component to build main context.
	 */
	public class ContextSetup : MonoBehaviour {
		public string typeName;
		
		protected void Awake() {
			if (Domain.App != null)
				return;
			Type appType = Type.GetType(typeName, false, false);
			if (appType == null)
				return;

			Domain.Run(appType);
		}
	}
}
