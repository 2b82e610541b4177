using Brineria.MVCS;
using Brineria.Game.DLC;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;

namespace Project.Game.DLC
{
    public static class DlcEvent
    {
        /// <summary>
        /// Routes below are resolved under the "dlc" scope, so e.g. "/pack/applied" is registered
        /// inside that scope.
        /// </summary>
        private static readonly IEventScope routes = EventScopeFactory.OfType(typeof(DlcEvent), "dlc");

        /// <summary>
        /// A config download has begun
        /// </summary>
        public static EventTemplate<IPackObject> CONFIG_DOWNLOAD_START = (EventTemplate<IPackObject>)routes.Require("/config/download/started");
        /// <summary>
        /// A config download has completed
        /// </summary>
        public static EventTemplate<DlcPacksFile> CONFIG_DOWNLOAD_DONE = (EventTemplate<DlcPacksFile>)routes.Require("/config/download/completed");
        /// <summary>
        /// A config has been saved
        /// </summary>
        public static EventTemplate<DlcPacksFile> CONFIG_SAVED = (EventTemplate<DlcPacksFile>)routes.Require("/config/saved");

        /// <summary>
        /// A pack download has begun
        /// </summary>
        public static EventTemplate<DlcPackInfo> PACK_DOWNLOAD_START = (EventTemplate<DlcPackInfo>)routes.Require("/pack/download/started");
        /// <summary>
        /// A pack download has completed
        /// </summary>
        public static EventTemplate<DlcPackInfo> PACK_DOWNLOAD_DONE = (EventTemplate<DlcPackInfo>)routes.Require("/pack/download/completed");
        /// <summary>
        /// A pack has been applied
        /// </summary>
        public static EventTemplate<DlcPackInfo> PACK_APPLIED = (EventTemplate<DlcPackInfo>)routes.Require("/pack/applied");        
        /// <summary>
        /// A patch has been applied
        /// </summary>
        public static EventTemplate<DlcPatchInfo> PATCH_APPLIED = (EventTemplate<DlcPatchInfo>)routes.Require("/patch/applied");

        /// <summary>
        /// Pack object to use with DLC config download
        /// </summary>
        public static IPackObject UseConfigDownloadStartParams(string url)
        {
            // The returned pack holds only the "url" key and is the payload for
            // CONFIG_DOWNLOAD_START.
            IPackObject dto = PackFactory.Get();
            dto[(PackKey)"url"] = url;
            return dto;
        }
    }
}
