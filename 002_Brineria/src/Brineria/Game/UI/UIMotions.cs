/*
 * Named animator motions: Execute plays the state matching Name. It returns -1 when there is no
 * animator and 0 after starting playback. Default and Blink are shared ButtonMotion instances.
 */
using UnityEngine;

namespace Brineria.Game.UI
{
    public class MotionObject
    {
      public static readonly MotionObject Default = new ButtonMotion
      {
        Name = "Default"
      };
      protected string name;
      public string Name
      {
        get { return name; }
        set { name = value; }
      }

      public virtual int Execute(Animator animator)
      {
        if (animator == null)
          return -1;

        animator.Play(this.Name);
        return 0;
      }
    }

    public class ButtonMotion : MotionObject
    {
      public static readonly ButtonMotion Blink = new ButtonMotion
      {
        Name = "Blink"
      };
    }
}
