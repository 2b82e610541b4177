/*
 * Opens the About window and exposes the policy, terms and support link texts from TextService.
 * The support text is built from the player's offline ID, or an empty string when there is no
 * player. Inject must run before Support is read, because Support reads gameService.
 */
using Brineria;
using Brineria.Game;
using Brineria.MVCS;
using Brineria.UI;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace Project.Game.Services
{
    public class CyteraLinksService : IInjectable, IService
    {
        protected GameService gameService;

        public CyteraLinksService()
        {
        }

        public void Inject(IContext context)
        {
            context.AutoWire(ref gameService);
        }

        public void GoToAbout()
        {
            WindowService.AboutUI
                .Open(true)
                .ToFront();
        }

        public string Policy
        {
            get
            {
                return TextService.CyteraLinks.Policy;
            }
        }

        public string TermOfUse
        {
            get
            {
                return TextService.CyteraLinks.TermsOfUse;
            }
        }

        public string Support
        {
            get
            {
                // With no current player, the support text is built from an empty user string.
                var player = gameService.Player;
                var user = string.Empty;
                if (player != null)
                {
                    user = player.OfflineID;
                }
                return TextService.CyteraLinks.Support(user);
            }
        }
    }
}
