/*
 * Value carried by DlcEvent.PATCH_APPLIED, pairing the applied pack with the patched asset file
 * and its culture.
 */
using Brineria.ResourceSystem;
using Brineria.Game.DLC;
using Project.Game.Configuration;

namespace Project.Game.DLC
{
    public struct DlcPatchInfo
    {
        public DlcPackInfo pack;
        public AssetUri file;
        public Culture culture;

        public DlcPatchInfo(DlcPackInfo pack, AssetUri file, Culture culture)
        {
            this.pack = pack;
            this.file = file;
            this.culture = culture;
        }
    }
}
