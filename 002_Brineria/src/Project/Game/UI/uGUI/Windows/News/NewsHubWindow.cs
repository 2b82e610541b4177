/*
 * Mediates the news hub window. It receives the news service and the network controller by
 * injection, wires view events to handlers in OnInitialize and requests news each time the window
 * opens. Clicking an item opens the item's URL, and the close event, a click outside the window or
 * the back button all close it. When loading succeeds, the view switches to content, is refreshed
 * and the news is marked as viewed; when it fails, a no-internet dialog is shown.
 */
using Brineria.Game;
using Brineria.Game.Controllers;
using Brineria.Game.Data;
using Brineria.Game.UI.uGUI;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.MVCS;
using BRARIMEX;
using Brineria.UI;
using Brineria.UI.uGUI;
using Project.Game.Services;

namespace Project.Game.UI.uGUI.Windows.News
{
    public class NewsHubWindow : UIMediator<NewsHubWindowView>, IInjectable, IBackTouchReceiver
    {
        protected NewsHubService newsHub;
        protected NetworkController networkController;
        protected Promises.IPromise loadPromise;

        public NewsHubWindow()
        {
        }

        public void Inject(IContext context)
        {
            // Both fields are filled here and used by OnInitialize and OnOpened, so Inject must
            // run before either of them.
            context.AutoWire(ref newsHub);
            context.AutoWire(ref networkController);
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Draws whatever news the service already holds, before the load started in OnOpened
            // has finished.
            view.UpdateNews(newsHub);

            view.Dispatcher.Tie(UIEvents.CLOSE, CloseHandler);
            view.FeaturedItemClick.Add(item =>
            {
                GoToLink(item.Url);
            });

            view.SnItemClick.Add(item =>
            {
                GoToLink(item.Url);
            });

            view.ButtonNewsItemClick.Add(item =>
            {
                GoToLink(item.Url);
            });

            view.ShareNewsItemClick.Add(ShareNewsClickHandler);
        }

        protected override void OnOpened()
        {
            base.OnOpened();
            view.SetState(NewsHubStates.Loading);
            // Each opening asks the service for news again, with force set to false.
            var loadOperation = newsHub.LoadNews(force: false);
            loadOperation.Done(LoadNewsComplete);
            loadOperation.Fail(LoadNewsFail);
        }


        private void LoadNewsFail(object obj)
        {
            WindowService.InfoDialogWindow.SetTexts(TextService.IAPWindows.NoInternetTitle, TextService.IAPWindows.NoInternetDescription)
                .SetButton(ButtonType.Close)
                .Open()
                .ToFront();
        }

        private void LoadNewsComplete()
        {
            // A load can finish after the window has closed; in that case the result is ignored
            // and the news is not marked as viewed.
            if (!Visible) return;

            view.SetState(NewsHubStates.Content);
            view.UpdateNews(newsHub);

            newsHub.SetNewsAsViewed();

            // Any tutorial finger still showing is closed once the news is on screen.
            var finger = uGUIRegistry.Get<uGUITutorialFinger>();

            if (finger != null)
                finger.Close();
        }

        protected override void OnClickOut(Brineria.UI.uGUI.uGUIEventListener source)
        {
            base.OnClickOut(source);
            CloseHandler();
        }

        private void CloseHandler()
        {
            this.Close(true);
        }

        private void ShareNewsClickHandler(NewsItemEntity obj)
        {
        }
 
        private void GoToLink(string url)
        {
            networkController.OpenURL(url);
        }

        public void OnBackTouched()
        {
            CloseHandler();
        }
    }
}
