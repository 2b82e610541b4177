/*
 * Automation unit that returns a goofy click aimed at the root object held in a live value proxy;
 * it is available only when the base unit is available and CheckAvailibility passes.
 */
using Brineria.Automation;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.Game.Automation
{
	public class uGUIGoofyUnit : AutomationUnit
	{
		protected GoofyClick goofyClick = new GoofyClick();
		public readonly LiveValueProxy<GameObject> root = new LiveValueProxy<GameObject>();

		public override bool IsAvailable
		{
			get
			{
				return base.IsAvailable && CheckAvailibility();
			} // get
		} // IsAvailable

		public uGUIGoofyUnit() { } // ctor

		public override IUnitAction Resolve( IAutomationActor actor )
		{
			// The same GoofyClick instance is retargeted to the proxy's current value on every
			// call.
			return goofyClick.UseRoot( (GameObject)root );
		} // Resolve

		//-------------------------------------------
		protected bool CheckAvailibility()
		{
			if( root == null )
				return false;

			return true;
		} // CheckAvailibility
	} // class uGUIGoofyUnit
} // namespace Brineria.Game.Automation
