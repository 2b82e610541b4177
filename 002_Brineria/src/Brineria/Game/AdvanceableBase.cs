/*
 * Base for quest objectives. Subclasses set Entity and implement Advance, which turns an
 * IAdvanceData report into a step count. The display name and both localization keys come from the
 * task type that AdvanceableXml.ResolveCMSTaskType resolves for the concrete object.
 */
using System;

namespace Brineria.Game
{
    public abstract class AdvanceableBase : IHaveName
    {
        public GameEntity Entity { get; protected set; }

        public string Name
        {
            get { return GetTaskName(); }
        }

        public abstract int Advance(IAdvanceData advanceData, Player player, int currentStep = 0);

        public virtual string Localize()
        {
            // The special key is used only when the entity has a positive ID and resolves to an
            // IHaveName; it is formatted with that object's localized name. Everything else
            // localizes this objective directly.
            if (Entity.ID > 0)
            {
                var named = Entity.AsObject() as IHaveName;
                if (named != null)
                {
                    return string.Format(Lang.GetText(GetSpecialTaskName()), EntityExtensions.Localize(named));
                }
            }
            return EntityExtensions.Localize(this);
        }

        public string GetTaskName()
        {
            int elem;
            Xml.AdvanceableXml.CMSTaskType cmsTaskType = Brineria.Game.Xml.AdvanceableXml.ResolveCMSTaskType(this,out elem);
            
            // Upper-casing with the invariant culture keeps the key the same in every locale.
            return string.Format("TASK_{0}", cmsTaskType.ToString().ToUpperInvariant());
        }

        public string GetSpecialTaskName()
        {
            int elem;
            Xml.AdvanceableXml.CMSTaskType cmsTaskType = Brineria.Game.Xml.AdvanceableXml.ResolveCMSTaskType(this, out elem);
            return string.Format("TASK_{0}_SPECIAL", cmsTaskType.ToString().ToUpperInvariant());
        }
    }
}
