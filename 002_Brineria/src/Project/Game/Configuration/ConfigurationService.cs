/*
 * Maps configuration types, identified by integer keys, to the data files that hold them, and
 * hands out configuration flows built on that map. ConfigurationMap keeps the ordered list of
 * known types, a case-insensitive filename lookup and, per type, a file list with an optional
 * flag. ConfigurationService fills the default map in its constructor and gets the DLC and
 * language services by injection. It loads the XML data config in AfterPropertiesSet and binds
 * factories that build a new configurator and flow. Request a flow only after injection and
 * AfterPropertiesSet, since it reads both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRARIMEX.ServiceLocation;
using BRARIMEX.ServiceLocation.Activation;
using BRARIMEX;
using BRARIMEX.Collections;
using Brineria;
using Brineria.Game.Config;
using Brineria.Game.DLC;
using Brineria.IO;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.Game;
using Brineria.Game.UI;
using Brineria.Game.Jobs;
using Brineria.Game.UI.uGUI;
using UnityEngine;
using Project.Game.Configuration;
using Project.Game.DLC;
using Brineria.Game.UI.uGUI.Windows;
using Assets.Project.Game.UI.uGUI;

namespace Project.Game.Configuration {
	/// <summary>
	/// Equality of keys comes from the supplied comparer, used for the type list and the per-type
	/// dictionary.
	/// </summary>
	public class ConfigurationMap< TType > {
		protected struct ConfigInfo {
			public bool optional;
			public IList< string > filenames;
		}
		
		protected readonly DynamicArray< TType > types;
		protected readonly IEqualityComparer< TType > comparer;
		/// <summary>
		/// Filename lookups ignore case, so "Jobs" and "jobs" resolve to the same type.
		/// </summary>
		protected readonly Dictionary< string, TType > byFilename;
		
		protected readonly Dictionary< TType, ConfigInfo > byType;
		
		public ConfigurationMap(IEqualityComparer< TType > comparer) {
			this.comparer = comparer;
			this.types = new DynamicArray< TType >();
			this.byType = new Dictionary< TType, ConfigInfo >(comparer);
			this.byFilename = new Dictionary< string, TType >(StringComparer.OrdinalIgnoreCase);
		}
		
		/// <summary>
		/// Read-only view in registration order; each key appears once.
		/// </summary>
		public IList< TType > Types { get { return types.AsReadOnly(); } }
		
		public bool HasType(TType key) {
			return types.Contains(key, comparer);
		}
		
		public void AssociateFile(TType key, string filename) {
			InitType(key);
			
			TType keyValue;
			if (byFilename.TryGetValue(filename, out keyValue) && comparer.Equals(key, keyValue))
				throw new InvalidOperationException(string.Format("Filename {0} already associated with configuration type '{1}'!", filename, keyValue));
			byFilename[filename] = key;

			ConfigInfo info;
			// ConfigInfo is a struct, so this copy is written back only when the list is first
			// made; later adds go to the shared list object.
			byType.TryGetValue(key, out info);
			if (info.filenames == null)
			{
				info.filenames = new List< string >();
				byType[key] = info;
			}
			info.filenames.Add( filename );
		}
		
		public void SetOptional(TType key, bool optional = true) {
			InitType(key);
			ConfigInfo info;
			byType.TryGetValue(key, out info);
			info.optional = optional;
			// The struct copy must be stored back, or the flag would be lost; an unknown key gets
			// a fresh entry with no files.
			byType[key] = info;
		}
		
		public bool IsOptional(TType key) {
			ConfigInfo info;
			// Keys that were never registered count as optional.
			if (!byType.TryGetValue(key, out info))
				return true;
			return info.optional;
		}
		
		public bool ResolveTypeByFilename(string filename, out TType key) {
			return byFilename.TryGetValue(filename, out key);
		}
		
		public bool ResolveFilenameByType(TType key, out string filename) {
			filename = null;
			ConfigInfo info;
			if (!byType.TryGetValue(key, out info))
				return false;
			
			if (info.filenames == null || info.filenames.Count < 1)
				return false;

			// When one type has several files, only the first associated one is returned.
			filename = info.filenames[0];
			return true;
		}

		protected void InitType(TType type) {
			// Registers the key in the type list once, using the map's comparer.
			types.AddUnique(type, comparer);
		}
	}
	
	public class ConfigurationService : IApplicationContextAware, IExtension, IInitializingService, IInjectable, IService {
		public ConfigurationService() {
			// Int keys are compared with Int32Comparer.Default, and the default entries are in
			// place before any injection happens.
			this.configMap = new ConfigurationMap< int >(Int32Comparer.Default);
			this.InitializeDefaultConfigurationMap(this.configMap);
		}
		
		public IApplicationContext ApplicationContext { private get; set; }
		protected DlcService dlcService;
		protected XmlDataConfig xmlDataConfig;
		protected Project.Game.Services.LanguageService languageService;
		protected ConfigurationMap< int > configMap;

		public void Inject(IContext context) {
			context.AutoWire(ref dlcService);
			context.AutoWire(ref languageService);
		}

		public void Extend(IContext context) {
			// These are factory bindings, so callers resolving IConfigurator or ConfigurationFlow
			// get objects built by these methods rather than one fixed instance.
			context.Bind< IConfigurator >().ToFactory(CreateConfigurator);
			context.Bind< ConfigurationFlow >().ToFactory(CreateConfigurationFlow);
		}

		public void AfterPropertiesSet(IContext context) {
			this.xmlDataConfig = ConfigFile<XmlDataConfig>.SafeLoad();
		}
		
		protected static IConfigurator CreateConfigurator() {
			return new GameConfigurator();
		}

		protected ConfigurationFlow CreateConfigurationFlow(IActivationContext injector) {
			IConfigurator configurator = CreateConfigurator();
			// The flow shares this service's single map, DLC service and XML config; injections
			// are applied to it before UserLocale is copied from the language service.
			ConfigurationFlow flow = new ConfigurationFlow(configurator, configMap, dlcService, xmlDataConfig);
			injector.ApplyInjections(flow);
			
			flow.UserLocale = languageService.Locale;
			
			return flow;
		}
		
		private void InitializeDefaultConfigurationMap(ConfigurationMap< int > map) {
			// Each call registers a key, attaches its file name and creates the key's file list;
			// the call order sets the order of Types, so Types lists 14 before 13.
			map.AssociateFile(1, "decors");
			map.AssociateFile(2, "buildings");
			map.AssociateFile(3, "buildingModules");
			map.AssociateFile(4, "collections");
			map.AssociateFile(5, "dynamicConfig");
			map.AssociateFile(6, "contracts");
			map.AssociateFile(7, "interactionWaypoints");
			map.AssociateFile(8, "effects");
			map.AssociateFile(9, "cameraSettings");
			map.AssociateFile(10, "lang");
			map.AssociateFile(11, "quests");
			map.AssociateFile(12, "achievements");
			map.AssociateFile(14, "peopleIcons");
			map.AssociateFile(13, "peopleItems");
			map.AssociateFile(15, "vehicles");
			map.AssociateFile(16, "vehicleCategories");
			map.AssociateFile(17, "outfitTextures");
			map.AssociateFile(18, "OutfitEntities");
			map.AssociateFile(19, "npcEntities");
			map.AssociateFile(20, "cities");
			map.AssociateFile(21, "interactions");
			map.AssociateFile(22, "jobs");
			map.AssociateFile(23, "eras");
			map.AssociateFile(24, "ConstructionSites");
			map.AssociateFile(25, "tools");
			map.AssociateFile(26, "pets");
			map.AssociateFile(27, "itemsConfig");
			map.AssociateFile(28, "levelUpConfig");
			map.AssociateFile(29, "storageConfig");
			map.AssociateFile(30, "chests");
			map.AssociateFile(31, "traders");
			map.AssociateFile(32, "dialogs");
			map.AssociateFile(33, "villageTradesConfig");
			map.AssociateFile(34, "DynamicConfig2");
			map.AssociateFile(35, "offers");
			map.AssociateFile(36, "worldTradesConfig");
			map.AssociateFile(37, "routes");
			map.AssociateFile(38, "challenges");
			map.AssociateFile(39, "visitTradersConfig");
            map.AssociateFile(40, "chestsConfig");
			map.AssociateFile(41, "wildLifeConfig");
			map.AssociateFile(42, "bankConfig");
            map.AssociateFile(43, "flows");
            map.AssociateFile(44, "discounts");
            map.AssociateFile(45, "buffs");

			// Expected Optional Configuration Types
			map.SetOptional(6);
			map.SetOptional(8);
			map.SetOptional(23);
			map.SetOptional(44);
			
			// Any other types that return "not set" are considered required configuration.
		}
	}
}
