using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using BRARIMEX.ServiceLocation;
using Services = BRARIMEX.ServiceLocation.Services;

namespace Brineria.Game
{
    /// <summary>
    /// Some static methods to quickly get NPC.
    /// Can conflict with NpcExtensions, so don't need to include into namespace.
    /// </summary>
    public static class NpcTools
    {
        /// <summary>
        /// As a API method, will return Moana for All interactions.
        /// </summary>
        public static RuntimeNpc GetDefaultQuestGiver()
        {
            return GetMoana();
        }

        public static RuntimeProfessional GetMoana()
        {
            var managerNpc = Services.Get<NpcManager>();
            // Finds the professional whose model answers IsHeroine; the result depends on what
            // GetProfessional returns when no professional matches.
            return managerNpc.GetProfessional(x => x.IsHeroine() );
        }

        public static RuntimeSpecialCitizen GetBusinessman()
        {
            var managerNpc = Services.Get<NpcManager>();
            return managerNpc.GetSpecialCitizen(x => x.model.IsBusinessman() );
        }

        public static RuntimeSpecialCitizen GetMayor()
        {
            var managerNpc = Services.Get<NpcManager>();
            return managerNpc.GetSpecialCitizen(x => x.model.IsMayor() );
        }

        public static void UpdateAllHovers()
        {
            var service = Services.Get<NpcManager>();
            // The manager may not be registered yet, so the sweep is skipped rather than failing.
            if (service)
                service.Foreach(x => {
                    // Entries can be null or lack a spawned view; only NPCs with a model get their
                    // hover icon refreshed.
                    if (x != null && x.HasView)
                    {
                        x.peopleView.SetIconDirty();
                    }
                });
        }
    }
}
