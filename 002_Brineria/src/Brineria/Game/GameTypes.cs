/*
 * Store identifiers, a tutorial-completion event, construction kinds and a duration event payload.
 */
using System;

namespace Brineria.Game
{
    public enum AppStore
    {
        /// <summary>
        /// Values start at 1, so 0 matches no store.
        /// </summary>
        AppleStore = 1,
        GooglePlay = 2,
        Amazon = 3,
    }

    public struct CompleteTutorialEvent
    {
        public int tutorialID;
    }

    public enum ComplexConstructionType
    {
        None,
        Storey,
        Parts,
        PartsModuled,
    }

    public struct DurationEvent
    {
        public TimeSpan value;
    }
}
