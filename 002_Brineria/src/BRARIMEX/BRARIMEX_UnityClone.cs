/*
 * Copies a Unity object supplied by GetSource. Clone first defers to the source's own
 * System.ICloneable implementation. Otherwise it uses Object.Instantiate and puts the copy under
 * the source's parent with the same local scale, rotation and position. UnityCloneableLive
 * provides the source through an ILiveValue built from a fixed object or a function.
 */
using UnityEngine;

namespace BRARIMEX
{
    public abstract class UnityCloneable : System.ICloneable, System.ICloneable<UnityEngine.Object>
    {
        public abstract UnityEngine.Object GetSource();

        /// <summary>
        /// The non-generic interface forwards to the typed Clone, so both entry points give the
        /// same result.
        /// </summary>
        object System.ICloneable.Clone() { return this.Clone(); }
        public UnityEngine.Object       Clone()
        {
            // Get the source object
            UnityEngine.Object source   = GetSource();

            // If the source is null then return null
            if (source == null)         { return null; }

            // If the source object is IClonable then do it that way
            System.ICloneable clonable  = source as System.ICloneable;
            // If the source's own Clone returns something that is not a UnityEngine.Object, the
            // cast gives null and that null is returned; there is no fallback to Instantiate.
            if (clonable != null)       { return clonable.Clone() as UnityEngine.Object; }

            // If the object is not cloneable then do the standard Unity instantiate object
            UnityEngine.Object instance     = UnityEngine.Object.Instantiate(source);

            // Transforms 
            UnityEngine.Transform instanceTransform  = null;
            // Both stay null for sources that are neither GameObject nor Component, and the
            // transform copy below is then skipped.
            UnityEngine.Transform sourceTransform    = null;

            // Get the transforms
            if (source is UnityEngine.GameObject)
            {
                instanceTransform   = Utility.UnityTools.TryTransform(instance as UnityEngine.GameObject);
                sourceTransform     = Utility.UnityTools.TryTransform(source   as UnityEngine.GameObject);
            }
            else if (source is UnityEngine.Component)
            {
                instanceTransform   = Utility.UnityTools.TryTransform(instance as UnityEngine.Component);
                sourceTransform     = Utility.UnityTools.TryTransform(source   as UnityEngine.Component);
            }

            // Copy over all the transforms
            if (instanceTransform && sourceTransform)
            {
                // Instantiate with no parent argument does not put the copy under the source's
                // parent. Passing false keeps the copy's local values, which the next three lines
                // then overwrite with the source's own.
                instanceTransform.SetParent(sourceTransform.parent, false);
                instanceTransform.localScale    = sourceTransform.localScale;
                instanceTransform.localRotation = sourceTransform.localRotation;
                instanceTransform.localPosition = sourceTransform.localPosition;
            }

            return instance;
        }
    }

    public class UnityCloneableLive : UnityCloneable
    {
        protected ILiveValue    live;
        public    ILiveValue    Live { get { return live; } set { live = value; } }

        public UnityCloneableLive() {}
        public UnityCloneableLive(UnityEngine.Object source)            { this.live = LiveValue.Create<UnityEngine.Object>(source); }
        public UnityCloneableLive(System.Func<UnityEngine.Object> function)            { this.live = LiveValue.Create<UnityEngine.Object>(function); }

        public static explicit operator UnityCloneableLive(UnityEngine.Object source)             { return new UnityCloneableLive(source); }
        public static explicit operator UnityCloneableLive(System.Func<UnityEngine.Object> function)            { return new UnityCloneableLive(function); }

        /// <summary>
        /// The null second argument is passed as the fallback to GetValueObject. A value that is
        /// not a UnityEngine.Object becomes null through the cast, and Clone then returns null.
        /// </summary>
        public override UnityEngine.Object GetSource() { return LiveValue.GetValueObject(this.live, null) as UnityEngine.Object; }
    }    
}
