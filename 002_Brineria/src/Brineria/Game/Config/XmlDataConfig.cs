/*
 * Holds one TextDataSource per content data set and exposes them through GetSources, which walks
 * the sources in a fixed order. The data-source choice is kept in a player preference as an int
 * and read back as a ConfigSourceType, so it is stored per player rather than in the asset.
 * ConfigInfo can name one of these fields through its source selector.
 */
using System;
using System.Collections.Generic;
using Brineria.Data;
using Brineria.IO;
using Project.Game.Configuration;

namespace Brineria.Game.Config
{
    [Serializable]
    [ConfigPath("Resources/Settings/XmlDataConfig")]
    public class XmlDataConfig : ConfigFile<XmlDataConfig>
    {
        /// <summary>
        /// Each field initializer creates its source, so a new instance has no null entries;
        /// serialized asset data can then replace them.
        /// </summary>
        public TextDataSource buildings = new TextDataSource();
        public TextDataSource collections = new TextDataSource();
        public TextDataSource dynamicConfig = new TextDataSource();
        public TextDataSource contracts = new TextDataSource();
        public TextDataSource language = new TextDataSource();
        public TextDataSource modules = new TextDataSource();
        public TextDataSource waypoints = new TextDataSource();
        public TextDataSource interactionWaypoints = new TextDataSource();
        public TextDataSource effects = new TextDataSource();
        public TextDataSource decors = new TextDataSource();
        public TextDataSource cameraSettings = new TextDataSource();
        public TextDataSource quests = new TextDataSource();
        public TextDataSource peopleItems = new TextDataSource();
        public TextDataSource peopleIcons = new TextDataSource();
        public TextDataSource vehicleCategories = new TextDataSource();
        public TextDataSource vehicles = new TextDataSource();
        public TextDataSource outfitTextures = new TextDataSource();
        public TextDataSource npcEntities = new TextDataSource();
        public TextDataSource cities = new TextDataSource();
        public TextDataSource npcOutfits = new TextDataSource();
        public TextDataSource interactions = new TextDataSource();
        public TextDataSource jobs = new TextDataSource();
        public TextDataSource eras = new TextDataSource();
        public TextDataSource constructionSites = new TextDataSource();
        public TextDataSource tools = new TextDataSource();
        public TextDataSource pets = new TextDataSource();
        public TextDataSource itemsConfig = new TextDataSource();
        public TextDataSource levelUpConfig = new TextDataSource();
        public TextDataSource storagesConfig = new TextDataSource();
        public TextDataSource chests = new TextDataSource();
        public TextDataSource traders = new TextDataSource();
        public TextDataSource dialogs = new TextDataSource();
        public TextDataSource achievements = new TextDataSource();
        public TextDataSource villageTradesConfig = new TextDataSource();
        public TextDataSource dynamicConfig2 = new TextDataSource();
        public TextDataSource offers = new TextDataSource();
        public TextDataSource worldTradesConfig = new TextDataSource();
        public TextDataSource routes = new TextDataSource();
        public TextDataSource challengesConfig = new TextDataSource();
        public TextDataSource visitTradersConfig = new TextDataSource();
        public TextDataSource chestsConfig = new TextDataSource();
        public TextDataSource bankConfig = new TextDataSource();
        public TextDataSource wildLifeConfig = new TextDataSource();
        public TextDataSource flowConfig = new TextDataSource();
        public TextDataSource discounts = new TextDataSource();

        /// <summary>
        /// The assignment converts the key string implicitly into the preference handle. The key is
        /// used exactly as written, so changing it leaves values saved under the old key unread.
        /// </summary>
        protected static readonly PlayerPref<int> SourceTypePref = "welraTra.mc3d.dataSource";

        public static ConfigSourceType PlayerSourceType
        {
            // Casts the stored int straight to the enum, so a value saved through the setter reads
            // back as the same ConfigSourceType.
            get { return (ConfigSourceType)SourceTypePref.Value; }
            set { SourceTypePref.Value = (int)value; }
        }

        /// <summary>
        /// Because this is an iterator, each field is read only when enumeration reaches it, so a
        /// source replaced before that point is the one yielded. Each call starts a fresh pass.
        /// </summary>
        public IEnumerable<TextDataSource> GetSources()
        {
            // Callers see the sources in the order of these yield statements, not in the order the
            // fields are declared.
            yield return buildings;
            yield return collections;
            yield return dynamicConfig;
            yield return contracts;
            yield return language;
            yield return modules;
            yield return interactionWaypoints;
            yield return effects;
            yield return decors;
            yield return cameraSettings;
            yield return quests;
            yield return peopleItems;
            yield return peopleIcons;
            yield return vehicleCategories;
            yield return vehicles;
            yield return outfitTextures;
            yield return npcEntities;
            yield return cities;
            yield return npcOutfits;
            yield return interactions;
            yield return jobs;
            yield return eras;
            yield return constructionSites;
            yield return tools;
            yield return pets;
            yield return itemsConfig;
            yield return levelUpConfig;
            yield return storagesConfig;
            yield return chests;
            yield return traders;
            yield return dialogs;
            yield return achievements;
            yield return villageTradesConfig;
            yield return dynamicConfig2;
            yield return offers;
            yield return worldTradesConfig;
            yield return routes;
            yield return challengesConfig;
            yield return visitTradersConfig;
            yield return chestsConfig;
            yield return wildLifeConfig;
            yield return bankConfig;
            yield return flowConfig;
            yield return discounts;
        }

        public void DownloadAll()
        {
        }
    }
}
