/*
 * Drives a window's open and close animation by setting the Animator bool "open". When no animator
 * is assigned, it uses the Animator on the same object, and Open and Hide do nothing while none is
 * found.
 */
using UnityEngine;

namespace Project.Game.UI.uGUI.Controllers
{
	[RequireComponent(typeof(Animator))]
	public class WindowAnimator : MonoBehaviour
	{
		public const string ANIMATOR_SHOW_PROPERTY = "open";
		
		public Animator animator;

		public void Awake ()
		{
			if (animator == null)
			{
				animator = gameObject.GetComponent<Animator> ();
			}
		}
		
		public void Open()
		{
			if(animator != null) animator.SetBool(ANIMATOR_SHOW_PROPERTY, true);
		}
		
		public void Hide()
		{
			if(animator != null) animator.SetBool(ANIMATOR_SHOW_PROPERTY, false);
		}
	}
}
