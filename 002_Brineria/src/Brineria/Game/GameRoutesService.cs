/*
 * Builds sound-effect, analytics, automation and redirect routers from named sections of
 * GameData.Routes and holds them in one RouteCollection, which AfterPropertiesSet adds to the
 * application router. Inject and the ApplicationContext setter must run first, because
 * AfterPropertiesSet and several builders read the context. FetchRouter builds the tables lazily.
 * Refresh reloads the routes configuration asynchronously and then rebuilds through RefreshRouter.
 * Every rebuild clears and refills the same readonly collection object rather than replacing it.
 */
using System.Diagnostics;
using Brineria.Analytics;
using Brineria.MVCS;
using Brineria.MVCS.Routing;
using Brineria.MVCS.Routing.Template;
using Brineria.Game.Analytics;
using Brineria.Game.Routing;
using BRARIMEX;


namespace Brineria.Game
{
	/// <summary>
	/// Builds one routing table per configuration section ("sfx", "swrve", "cytera-analytics" and
	/// so on) and holds them in a single collection that is registered with the application router
	/// once.
	/// </summary>
	public class GameRoutesService : IApplicationContextAware, IInitializingService, IInjectable, BRARIMEX.ServiceLocation.IService
	{
		/// <summary>
		/// Filled by Inject through AutoWire; only Refresh reads it, to create the configuration
		/// flow.
		/// </summary>
		protected Project.Game.Configuration.ContentConfigService configService;
		
		/// <summary>
		/// Set through the ApplicationContext property; AfterPropertiesSet and the Swrve and Cytera
		/// builders dereference it, so it must be assigned before they run.
		/// </summary>
		protected IApplicationContext applicationContext;

		/// <summary>
		/// The one collection handed to the application router; RefreshRouter empties it and adds
		/// the section routers in a fixed order.
		/// </summary>
		protected readonly RouteCollection router = new RouteCollection();

		/// <summary>
		/// Shared by the Cytera FTUE, feature, in-app currency and automation builders, each of
		/// which overwrites its options before calling CreateRouter. After RefreshRouter the
		/// options are the automation ones, because that builder runs last of the four.
		/// </summary>
		protected readonly AnalyticsRouterFactory analyticsRouterFactory = new AnalyticsRouterFactory ();

		/// <summary>
		/// Gives the factory a lambda that makes a new RouteRedirect, so it does not hold one
		/// shared instance.
		/// </summary>
		protected readonly RouterFactory<RouteRedirect> redirectionRouterFactory = new AnonymousRouterFactory<RouteRedirect>(
			()=> new RouteRedirect()
		);

		protected readonly RouterFactory<SfxRouteTransform> sfxRouterFactory = new AnonymousRouterFactory<SfxRouteTransform>(
			()=> new SfxRouteTransform()
		);

		public GameRoutesService()
		{
		}

		public IApplicationContext ApplicationContext { set { applicationContext = value; } }

		/// <summary>
		/// Resolves configService from the context.
		/// </summary>
		public void Inject( IContext context )
		{
			context.AutoWire(ref configService);
		}

		/// <summary>
		/// Registers the collection even while it is still empty; it holds no routes until
		/// FetchRouter or Refresh fills it.
		/// </summary>
		public void AfterPropertiesSet( IContext context )
		{
			applicationContext.Router.Add(router);
		}

		/// <summary>
		/// Builds only while the collection holds no entries, so repeated calls after a successful
		/// build do nothing.
		/// </summary>
		public void FetchRouter()
		{
			if( router.Count <= 0)
			{
				RefreshRouter();
			}
		}

		/// <summary>
		/// Each builder returns null when its section is missing from GameData.Routes, and that
		/// result is passed to Add unchanged. The redirection router is added last.
		/// </summary>
		public void RefreshRouter()
		{
			router.Clear();

			router.Add( CreateSfxRouter() );

			router.Add( CreateSwrveRouter() );
			router.Add( CreateSwrveFtueRouter() );

			router.Add( CreateCyteraRouter() );
			router.Add( CreateCyteraFtueRouter() );
			router.Add( CreateCyteraFeatureRouter() );
			router.Add( CreateCyteraInAppCurrencyActionRouter() );
			router.Add( CreateAutomationRouter() );
			router.Add( CreateRedirectionRouter() );
		}

		public void Refresh()
		{
			var asyncConfigFlow = configService.CreateConfigurationFlow();
			var asyncConfigurator = asyncConfigFlow.Configurator;

			// The configurator is set to deferred mode, and DeleteData is hooked to
			// BeforeFirstApply so the old route data is removed before the reloaded configuration
			// is applied.
			asyncConfigurator.Deffered = true;
			asyncConfigurator.BeforeFirstApply += asyncConfigurator.DeleteData;

			asyncConfigFlow.UseConfig(Project.Game.Configuration.ContentConfigID.Routes);
			// RefreshRouter is given to Tap on the flow's result, so the tables are rebuilt from
			// the reloaded GameData.Routes rather than from the data present when Refresh was
			// called.
			asyncConfigFlow.Run(true).Tap(RefreshRouter);
		}

		protected IRouter CreateSfxRouter()
		{
			// A null section means the name is absent, and then no sfx router is built.
			var section = GameData.Routes.Find("sfx");

			return (section == null) ? null : sfxRouterFactory.CreateRouter(section.routes);
		}

		protected IRouter CreateSwrveRouter()
		{
			var section = GameData.Routes.Find("swrve");

			if( section == null )
			{
				return null;
			}

			// Registers the level-up tokenizer on the shared EventTokenization object every time
			// this builder runs.
			var eventTokenization = applicationContext.GetObject<EventTokenizationContext>();
			
			eventTokenization.AddEventTokenization<Player>( Player.LEVEL_UP, new SwrveLevelUpTokenizer());

			var systems = new [] { "swrve" };
			
			// Unlike the other analytics routers, this one uses '.' as the route separator.
			var options = new AnalyticsRouteOptions()
			{
				route = new RouteOptions(RouteOptions.Default){ separator = '.' },
				systems = systems,
				tokenization = eventTokenization
			};
			
			// Uses its own factory instance, so analyticsRouterFactory's options are left
			// untouched.
			var factory = new AnalyticsRouterFactory()
			{
				options = options
			};
			
			return factory.CreateRouter(section.routes);
		}

		protected IRouter CreateCyteraRouter()
		{
			var section = GameData.Routes.Find("cytera-analytics");

			if( section == null )
			{
				return null;
			}

			// Only METHOD has a default value ("game_action"). The other attributes are listed
			// without values, and with onlyExplicitParameters set they limit which parameters are
			// used.
			var defaultpars = new []
			{
				new RouteAttribute(CyteraTokens.METHOD, "game_action"),
				new RouteAttribute(CyteraTokens.CONTEXT),
				new RouteAttribute(CyteraTokens.ACTION),
				new RouteAttribute(CyteraTokens.TYPE),
				new RouteAttribute(CyteraTokens.MESSAGE),
				new RouteAttribute(CyteraTokens.PLAYER_ID),
				new RouteAttribute(CyteraTokens.LEVEL),
			};

			var tokenization = applicationContext.GetObject<CyteraTokenizer>();
			// Adds tokenizers to the shared CyteraTokenizer object on every build, so a reload
			// adds them again.
			tokenization.Add<CyteraPlayerTradeTokenizer>();
			tokenization.Add<CyteraPlayerContractTokenizer>();
			tokenization.Add<PlayerTradePresenceTokenizer>();

			var systems = new [] { "cytera" };

			var options = new AnalyticsRouteOptions()
			{
				route = new RouteOptions(RouteOptions.Default),
				systems = systems,
				defaults = new RouteParameters(defaultpars),
				tokenization = tokenization,
				onlyExplicitParameters = true
			};

			// A local factory, so the options of the shared analyticsRouterFactory are not
			// changed.
			var factory = new AnalyticsRouterFactory()
			{
				options = options
			};

			return factory.CreateRouter(section.routes);
		}


		protected IRouter CreateCyteraFtueRouter()
		{
			var section = GameData.Routes.Find("cytera-analytics-ftue");
			
			if( section == null )
			{
				return null;
			}

			var defaultpars = new []
			{
				new RouteAttribute(CyteraTokens.METHOD, "game_action"),
				new RouteAttribute(CyteraTokens.CONTEXT, "ftue"),
				new RouteAttribute(CyteraTokens.ACTION, "ftue"),
				new RouteAttribute(CyteraTokens.PLAYER_ID),
				new RouteAttribute(CyteraTokens.LEVEL),
			};

			var tokenization = applicationContext.GetObject<CyteraTokenizer>();
			
			// FTUE events are routed to both the cytera and automation systems. CONTEXT and ACTION
			// default to "ftue", and CyteraTokens.TYPE is the attribute named to receive the route
			// name.
			var systems = new [] { "cytera", "automation" };
			
			var options = new AnalyticsRouteOptions()
			{
				route = new RouteOptions(RouteOptions.Default),
				systems = systems,
				defaults = new RouteParameters(defaultpars),
				tokenization = tokenization,
				writeNameToAttribute = CyteraTokens.TYPE,
				onlyExplicitParameters = true
			};
			
			// Overwrites the shared factory's options; the router is built immediately afterwards
			// with these options.
			analyticsRouterFactory.options = options;
			
			return analyticsRouterFactory.CreateRouter(section.routes);
		}




		protected IRouter CreateSwrveFtueRouter()
		{
			// Reads the same "cytera-analytics-ftue" section as the Cytera FTUE router, so one set
			// of routes feeds both systems.
			var section = GameData.Routes.Find("cytera-analytics-ftue");
			
			if( section == null )
			{
				return null;
			}

			var defaultpars = new []
			{
				new RouteAttribute(CyteraTokens.METHOD, "game_action"),
				new RouteAttribute(CyteraTokens.CONTEXT, "ftue"),
				new RouteAttribute(CyteraTokens.ACTION, "ftue"),
				new RouteAttribute(CyteraTokens.PLAYER_ID),
				new RouteAttribute(CyteraTokens.LEVEL),
			};

			var tokenization = applicationContext.GetObject<CyteraTokenizer>();
			
			var systems = new [] { "swrve" };
			
			var options = new AnalyticsRouteOptions()
			{
				route = new RouteOptions(RouteOptions.Default),
				systems = systems,
				defaults = new RouteParameters(defaultpars),
				tokenization = tokenization,
				writeNameToAttribute = CyteraTokens.TYPE,
				onlyExplicitParameters = true,
				transform = ( e => { e.name = "elvofen.ftue." + e.name; return e; } )
			};
			
			var factory = new AnalyticsRouterFactory()
			{
				options = options
			};
			
			return factory.CreateRouter(section.routes);
		}

		protected IRouter CreateCyteraFeatureRouter()
		{
			var section = GameData.Routes.Find("cytera-features");
			
			if( section == null )
			{
				return null;
			}

			var defaultpars = new []
			{
				new RouteAttribute(CyteraTokens.METHOD, "game_action"),
				new RouteAttribute(CyteraTokens.ACTION, "feature_unlock"),
				new RouteAttribute(CyteraTokens.TYPE),
				new RouteAttribute(CyteraTokens.PLAYER_ID),
				new RouteAttribute(CyteraTokens.LEVEL),
			};

			// Draws on its own CyteraFeatureTokenizer. ACTION defaults to "feature_unlock", and
			// CONTEXT is named as the attribute for the route name.
			var tokenization = applicationContext.GetObject<CyteraFeatureTokenizer>();
			
			var systems = new [] { "cytera" };
			
			var options = new AnalyticsRouteOptions()
			{
				route = new RouteOptions(RouteOptions.Default),
				systems = systems,
				defaults = new RouteParameters(defaultpars),
				tokenization = tokenization,
				writeNameToAttribute = CyteraTokens.CONTEXT,
				onlyExplicitParameters = true
			};
			
			analyticsRouterFactory.options = options;
			
			return analyticsRouterFactory.CreateRouter(section.routes);
		}

		protected IRouter CreateCyteraInAppCurrencyActionRouter()
		{
			var section = GameData.Routes.Find("cytera-in-app-currency-action");
			
			if( section == null )
			{
				return null;
			}

			var defaultpars = new []
			{
				new RouteAttribute(CyteraTokens.METHOD, "in_app_currency_action"),
				new RouteAttribute(CyteraTokens.CURRENCY),
				new RouteAttribute(CyteraTokens.AMOUNT),
				new RouteAttribute(CyteraTokens.BALANCE),
				new RouteAttribute(CyteraTokens.ITEM),
				new RouteAttribute(CyteraTokens.PLAYER_ID),
				new RouteAttribute(CyteraTokens.LEVEL),
			};

			// This one object serves as both tokenizer and validator in the options below.
			var tokenization = applicationContext.GetObject<CyteraCurrencyActionTokenizer>();
			
			var systems = new [] { "cytera" };
			
			var options = new AnalyticsRouteOptions()
			{
				route = new RouteOptions(RouteOptions.Default),
				systems = systems,
				defaults = new RouteParameters(defaultpars),
				tokenization = tokenization,
				validation = tokenization,
				writeNameToAttribute = CyteraTokens.CONTEXT,
				onlyExplicitParameters = true
			};
			
			analyticsRouterFactory.options = options;
			
			return analyticsRouterFactory.CreateRouter(section.routes);
		}

		private IRouter CreateAutomationRouter()
		{
			var section = GameData.Routes.Find("automation");

			if( section == null )
			{
				return null;
			}
			
			// Only the system name and default route options are set: no defaults, tokenization or
			// name attribute.
			var systems = new [] { "automation" };
			
			var options = new AnalyticsRouteOptions()
			{
				route = new RouteOptions(RouteOptions.Default),
				systems = systems
			};
			
			analyticsRouterFactory.options = options;
			
			return analyticsRouterFactory.CreateRouter(section.routes);
		}

		protected IRouter CreateRedirectionRouter()
		{
			var section = GameData.Routes.Find("redirections");
			
			// Redirects use the RouteRedirect factory instead of the analytics one.
			return (section == null) ? null : redirectionRouterFactory.CreateRouter(section.routes);
		}

		/// <summary>
		/// Calls to this method are compiled only when UI_ROUTE_TRACE or ROUTE_EVENT_TRACE is
		/// defined; otherwise the compiler drops the calls at their call sites.
		/// </summary>
		[Conditional("UI_ROUTE_TRACE")]
		[Conditional("ROUTE_EVENT_TRACE")]
		protected void SubscribeLogs(IRouteCollection router)
		{
			var subscriber = Route.Action((ctx)=>
			{
			});

			// Matches routes of the form ui/<segment>/click, where the middle segment fills the
			// {any} placeholder.
			router.Add( Route.Pattern("ui/{any}/click", subscriber) );
		}

	}
}
