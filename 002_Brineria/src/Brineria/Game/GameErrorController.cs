/*
 * Listens for global game errors and save-system errors, logs them, uploads unreadable save data
 * for support and reports each error to analytics as either a critical or a save-system event.
 * Extend ties the handlers to the event bus, Inject wires collaborators, and AfterPropertiesSet
 * maps the save-parse error code to its own handler in factMap, which receives the same error
 * events. saveErrorShown is state shared across calls: it limits critical reporting of the
 * unable-to-save error to once per session, and OnSessionStart clears it. A critical-error dialog
 * with a contact-support button is also built here.
 */
using Common.Logging;
using Brineria.Analytics;
using Brineria.Game.Controllers;
using Brineria.Game.Persistence;
using Brineria.Game.UI.uGUI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.MVCS;
using Brineria.MVCS.Routing;
using Brineria.UI;
using Project.Game;
using Project.Game.Services;
using BRARIMEX;
using BRARIMEX.Runtime.Serialization;
using UnityEngine;

namespace Brineria.Game {
    public class GameErrorController : PlayerAwareService, IApplicationContextAware {
        private static readonly ILog log = LogManager.GetLogger<GameErrorController>();


        protected AnalyticsService analytics;
        protected ITokenizationContext tokenizer;
        protected NetworkController networkController;
        protected SaveController saveController;
        protected CyteraLinksService linksService;

        protected LazyService<InfoDialogWindow> infoDialogUI;

        /// <summary>
        /// Routes facts by error code to mapped handlers; ERR_SAVE_PARSE maps to OnSaveParseError
        /// with a string payload.
        /// </summary>
        protected FactEventMap factMap = new FactEventMap();

        /// <summary>
        /// Set once an ERR_UNABLE_TO_SAVE fact is reported as critical; while it is set, later ones
        /// go out as save-system.error.
        /// </summary>
        protected bool saveErrorShown;


        #region ApplicationContextAware

        public IApplicationContext ApplicationContext {
            set { infoDialogUI.Context = value; }
        }

        #endregion


        #region IExtension

        public override void Extend(IContext context) {
            base.Extend(context);

            // global error
            context.Tie(GameEvent.ERROR, OnGameError);
            // Both handlers get each global error: OnGameError logs and reports it, and factMap
            // runs any handler mapped to its code.
            context.Tie(GameEvent.ERROR, factMap.Dispatch);

            // save system error
            context.Tie(GameSaveEvent.ERROR, OnGameSaveError);
            context.Tie(GameSaveEvent.ERROR, factMap.Dispatch);

            context.Tie(SessionEvent.START, OnSessionStart);
        }

        #endregion


        #region IInitializingService

        public override void Inject(IContext context) {
            base.Inject(context);

            context.AutoWire(ref analytics);
            context.AutoWire(ref tokenizer);
            context.AutoWire(ref networkController);
            context.AutoWire(ref linksService);
            context.AutoWire(ref saveController);
        }

        public override void AfterPropertiesSet(IContext context) {
            base.AfterPropertiesSet(context);

            // Mapped here, after injection, because the handler depends on saveController.
            factMap.Map<string>(SaveErrors.ERR_SAVE_PARSE, OnSaveParseError);
        }

        private void OnSaveParseError(Fact fact, string save) {
            // Default status; an XML exception inside the fact narrows it to invalid.xml.
            var status = "invalid.data";
            if (fact.IsException<System.Xml.XmlException>()) {
                status = "invalid.xml";
            }


            // The doubled braces leave a literal {0} in the interpolated string, which LogUtils
            // fills with status.
            LogUtils.Log(log, LogLevel.Debug,
                $"Save parse error with status: {{0}}", status);

            /**
             * Send invalid save to support.
             */
            saveController.SaveToNetwork(save, status);
        }

        #endregion


        private void OnSessionStart() {
            saveErrorShown = false;
        }
        

        private void OnGameError(Fact fact) {
            log.Error(fact);

            SendAnalyticEvent(fact, "error.critical");
        }

        private void OnGameSaveError(Fact fact) {
            var isException = fact.IsException();
            var isSystem = fact.Is(SaveErrors.ERR_UNABLE_TO_SAVE);
            
            if (isException) {
                // For exception facts the error text is uploaded as the save payload, with a
                // status from ResolveExceptionStatus.
                var quickSave = fact.ErrorText;
                var status = ResolveExceptionStatus(fact);

                LogUtils.Log(log, LogLevel.Debug,
                    $"Save system exception with status: {{0}}", status);


                /**
                 * Send invalid save to support.
                 */
                saveController.SaveToNetwork(quickSave, status);
            }


            var sendToSupport = true;

            sendToSupport &= !isException; 
            sendToSupport |= isSystem;


            // The flags reduce to isException || isSystem: sendToSupport is false only for an
            // exception other than ERR_UNABLE_TO_SAVE, and isException is already true then. So a
            // save error that is neither goes out as save-system.error.
            var sendAnalyticsEvent = isException || isSystem || !sendToSupport;

            // Example: a second unable-to-save fact in one session finds saveErrorShown set and
            // falls through to save-system.error.
            if (isSystem && saveErrorShown) {
                sendAnalyticsEvent = false;
            }

            if (sendAnalyticsEvent) {
                if (isSystem) {
                    saveErrorShown = true;
                }


                SendAnalyticEvent(fact, "error.critical");
            }
            else {
                SendAnalyticEvent(fact, "save-system.error");
            }
        }

        /// <summary>
        /// XML is tested before IO, and any other exception gives exception; non-exception facts
        /// give null.
        /// </summary>
        private static string ResolveExceptionStatus(Fact fact) {
            if (!fact.IsException()) {
                return null;
            }

            if (fact.IsException<System.Xml.XmlException>()) {
                return "exception.xml";
            }

            if (fact.IsException<System.IO.IOException>()) {
                return "exception.io";
            }

            return "exception";
        }


        #region Analytics

        /// <summary>
        /// Does nothing when analytics was not wired.
        /// </summary>
        private void SendAnalyticEvent(Fact fact, string eventName) {
            if (analytics == null) {
                return;
            }

            // A fact without an error object is reported with a null error text.
            var errorExtra = fact.error;
            var errorCode = fact.errorCode;
            var errorText = errorExtra != null 
                ? errorExtra.ToString() 
                : null;
            
            LogUtils.Log(log, LogLevel.Debug, 
                $"SendAnalyticEvent >> event: {{0}} errorCode: {{1}} errorText: {{2}}", 
                eventName, errorCode, errorText);


            // The pooled route list is disposed at the end of the block, after the event is sent.
            // The tokenizer may add entries first, and error and error_code are written after it,
            // so they win over same-named keys.
            using (var route = RouteValuesList.Get()) {
                if (tokenizer != null) {
                    tokenizer.Tokenize(fact.error, route);
                }

                route["error"] = errorText;
                route["error_code"] = errorCode;

                analytics.Event(new AnalyticEvent {
                    name = eventName,
                    systems = new [] { "swrve" },
                    attributes = route
                });
            }
        }

        #endregion
        

        #region Critical error

        /// <summary>
        /// Does nothing if another owner holds the dialog. The blue button opens support, and when
        /// the game can continue, the OK and close buttons only close the dialog.
        /// </summary>
        private void ShowCriticalErrorUI(string description, bool canContinueGame) {
            /*
             * Title: CRTICAL ERROR
             */

            var window = infoDialogUI.Service;
            if (window.HasOwner() && !window.HasOwner(this)) { return; }

            window.Clear();
            window.SetOwner(this);

            window.SetTexts(GameLang.GAME_CRITICAL_ERROR_TITLE, description);
            window.SetButton(
                ButtonType.Blue, 
                GameLang.GAME_CRITICAL_ERROR_EXIT,
                ContactSupport
            );

            if (canContinueGame) {
                window.SetButton(ButtonType.Orange, GameLang.BUTTON_OK, () => window.Close());
                window.SetButton(ButtonType.Close, null, () => window.Close());
            }

            window.ToFront();
            window.Open(true);
        }

        #endregion

        private void ContactSupport() {
            /*
             * We can already be freed when this callback happens. So we need schedule this call
             * for later time.
             */

            Process.Current.NextTick(() => {
                // The support link is read at that later tick and opened through the network
                // controller.
                var url = linksService.Support;
                networkController.OpenURL(url);
            });
        }


        private static void Quit() {
            Application.Quit();
        }
    }
} // namespace Brineria.Game
