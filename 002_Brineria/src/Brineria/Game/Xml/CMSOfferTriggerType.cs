/*
 * Internal offer trigger kinds; None is 0 and the others follow as 1 and 2.
 */
using BRARIMEX;

namespace Brineria.Game.Xml
{
    internal enum CMSOfferTriggerType
    {
        None = 0,
        LevelUp,
        QuestComplete
    }
}
