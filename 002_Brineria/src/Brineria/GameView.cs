/*
 * Owns the player views of a game session and switches which one is active: the main player's own
 * city, another city of that player, or another player's city, with a photo mode view held
 * alongside. A switch shows the target's loading screen, unloads views, records the new active
 * view and mode, points the view at the right player or city, then loads it. mainView and
 * visitCityView share the PlayerService passed in, while visitView gets its own service that
 * starts with no player. Dispose tears down the service and every view.
 */
using BRARIMEX;
using BRARIMEX.Collections;

using Brineria.Game;

namespace Brineria
{
    public class GameView : DisposableObject
    {
        protected GameService gameService;
        protected GameViewMode viewMode;
        /// <summary>
        /// Null until the first switch; until then ActiveView reports mainView.
        /// </summary>
        protected PlayerBaseView activeView;
        protected MainPlayerView mainView;
        protected VisitPlayerView visitView;
        /// <summary>
        /// Uses the main player's own service, so it shows that player's other cities.
        /// </summary>
        protected VisitPlayerView visitCityView;
        protected PhotoModeView photoView;
        protected DynamicArray<MainPlayerView> views;

        public GameView(GameService service, PlayerService mainPlayer)
        {
            gameService = service;

            mainView = new MainPlayerView(mainPlayer);
            visitCityView = new VisitPlayerView(mainPlayer);// single player
            visitView = new VisitPlayerView(new PlayerService(null));// another player

            photoView = new PhotoModeView();

            // Putting the visit views into a DynamicArray<MainPlayerView> means VisitPlayerView
            // derives from MainPlayerView. This list drives UnloadAllViews and leaves photoView
            // out.
            views = new DynamicArray<MainPlayerView>() { mainView, visitCityView, visitView };
        }

        public GameService GameService
        {
            get { return gameService; }
        }

        public GameViewMode ViewMode
        {
            get { return viewMode; }
        }

        public PlayerBaseView ActiveView
        {
            get { return activeView ?? mainView; }
        }

        public MainPlayerView MainView
        {
            get { return mainView; }
        }

        public VisitPlayerView VisitView
        {
            get { return visitView; }
        }

        public PhotoModeView PhotoView
        {
            get { return photoView; }
        }

        // Shortcuts
        public Game.Player MainPlayer
        {
            get { return mainView.Player; }
        }

        // COMMANDS //
        public bool SwitchMainPlayer(Game.Player other, bool force = false)
        {
            // With force, the same player is unloaded and loaded again anyway. Unlike the Go
            // methods, only the main view is unloaded here.
            if (!force)
            {
                if (ReferenceEquals(other, mainView.Player)) return false;// same player
                if (other.HasSameID(mainView.Player)) return false;// same id
            }

            mainView.DisplayLoadingScreen(true);
            mainView.UnloadView();

            // The active view and mode are set before SetPlayer and LoadView run.
            SetActiveView(mainView, GameViewMode.Main);

            mainView.PlayerService.SetPlayer(other);
            mainView.LoadView();

            return true;
        }

        public bool GoToCity(PlayerCity city)
        {
            visitCityView.DisplayLoadingScreen(true);
            UnloadAllViews();

            // Changed while every view is unloaded and before visitCityView loads.
            MainPlayer.SetActiveCity(city);

            SetActiveView(visitCityView, GameViewMode.CityVisit);
            visitCityView.LoadView();

            return true;
        }

        public void GoToMainCity()
        {
            mainView.DisplayLoadingScreen(true);
            UnloadAllViews();

            // Looks up the default level's city by its second key; when none is found, the
            // player's active city stays as it was.
            var city = GameData.Cities.GetByKey2((string)GameLevels.Default);
            if (city != null) MainPlayer.SetActiveCityID(city.ID);

            // Clears the visited player, so the other-player view no longer holds that player.
            visitView.PlayerService.SetPlayer(null);

            SetActiveView(mainView, GameViewMode.Main);
            mainView.LoadView();
        }

        public bool GoToPlayerCity(Game.Player other)
        {
            // Returns false with nothing unloaded when the target is the main player or the one
            // already visited, checked both by reference and by HasSameID.
            if (ReferenceEquals(other, MainPlayer)) return false;// own city
            if (other.HasSameID(MainPlayer)) return false;// own city
            if (ReferenceEquals(other, visitView.Player)) return false;// same city
            if (other.HasSameID(visitView.Player)) return false;// same city

            visitView.DisplayLoadingScreen(true);
            UnloadAllViews();

            SetActiveView(visitView, GameViewMode.Visit);
            visitView.PlayerService.SetPlayer(other);
            visitView.LoadView();

            return true;
        }

        // UTILITIES //
        protected void UnloadAllViews()
        {
            // Walks the backing array up to size, so every listed view is unloaded, active or not.
            for (int count = views.size, i = 0; i < count; i++)
            {
                views.array[i].UnloadView();
            }
        }

        protected void SetActiveView(PlayerBaseView view, GameViewMode mode)
        {
            activeView = view;
            viewMode = mode;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Managed members are disposed only on an explicit Dispose; a finalizer call stops
            // after the base call.
            if (!disposing)
            {
                return;
            }

            Disposer.Dispose(gameService);
            Disposer.Dispose(viewMode);
            Disposer.Dispose(activeView);
            Disposer.Dispose(mainView);
            Disposer.Dispose(visitView);
            Disposer.Dispose(visitCityView);
            Disposer.Dispose(photoView);
            Disposer.DisposeList(views);
        }
    }
}
