/*
 * Reads startup options from a LazyPack tree with the sections city, save, automation, time, game
 * and graphics. StartupConfig wraps the root and creates each section object on first access,
 * handing it only its own sub-object through SubField. Section properties read their keys again on
 * every get, and below the section level only the nested terminator configs are kept. A missing
 * section becomes an empty pack, so its properties act as if each key were absent. ToString builds
 * every section, which dumps the settings in effect.
 */
using BRARIMEX.Serialization;
using BRARIMEX.Runtime.Serialization;
using Brineria.Game.Automation;

namespace Brineria.Game
{
    public class StartupConfig
    {
        /// <summary>
        /// Root pack that sections are cut from on demand.
        /// </summary>
        protected readonly LazyPack data;

        /// <summary>
        /// Section caches; each stays null until its property is first read, then that object is
        /// reused.
        /// </summary>
        protected CityStartupConfig city;
        protected SaveStartupConfig save;
        protected AutomationStartupConfig automation;
        protected TimeStartupConfig time;
        protected GameStartupConfig game;
        protected GameGraphicsConfig graphics;

        public StartupConfig(LazyPack data)
        {
            this.data = data;
        }

        public CityStartupConfig City
        {
            get { return city ?? (city = new CityStartupConfig(SubField(data, "city"))); }
        }

        public SaveStartupConfig Save
        {
            get { return save ?? (save = new SaveStartupConfig(SubField(data, "save"))); }
        }

        public AutomationStartupConfig Automation
        {
            get { return automation ?? (automation = new AutomationStartupConfig(SubField(data, "automation"))); }
        }

        public TimeStartupConfig Time
        {
            get { return time ?? (time = new TimeStartupConfig(SubField(data, "time"))); }
        }

        public GameStartupConfig Game
        {
            get { return game ?? (game = new GameStartupConfig(SubField(data, "game"))); }
        }

        public GameGraphicsConfig Graphics
        {
            get { return graphics ?? (graphics = new GameGraphicsConfig(SubField(data, "graphics"))); }
        }

        /// <summary>
        /// Wraps the sub-object under name in its own LazyPack. When AsObject gives null, a new
        /// empty pack is returned instead, so section constructors never receive null.
        /// </summary>
        public static LazyPack SubField(LazyPack data, string name)
        {
            var obj = data[name].AsObject();
            if (obj == null) return new LazyPack();

            return new LazyPack(obj as IPackObject);
        }

        public override string ToString()
        {
            // Reading all six properties here creates any section not built yet.
            return string.Format("Startup config\n{0}\n{1}\n{2}\n{3}\n{4}\n{5}", City, Save, Automation, Time, Game, Graphics);
        }
    }

    public class SaveStartupConfig
    {
        public enum SaveAction
        {
            None,
            NewGame,
            LoadGame,
        }

        readonly LazyPack data;

        public SaveStartupConfig(LazyPack data)
        {
            this.data = data;
        }

        public SaveAction Action
        {
            get
            {
                object result;
                // Parses the action text with GameStartup.TryParse; any text it rejects yields
                // None, so the fallback is no action.
                return GameStartup.TryParse(typeof(SaveAction), data["action"].AsText(), out result) ? (SaveAction)result : SaveAction.None;
            }
        }

        public string SaveName
        {
            get { return data["saveName"].AsText(); }
        }

        public override string ToString()
        {
            return string.Format("Save Action:{0}, SaveName:{1}", Action, SaveName);
        }
    }

    public class CityStartupConfig
    {
        public enum CityAction
        {
            None,
            Clear,
            Fill
        }

        readonly LazyPack data;

        public CityStartupConfig(LazyPack data)
        {
            this.data = data;
        }

        public CityAction Action
        {
            get
            {
                object result;
                // As in SaveStartupConfig.Action, rejected text falls back to None.
                return GameStartup.TryParse(typeof(CityAction), data["action"].AsText(), out result) ? (CityAction)result : CityAction.None;
            }
        }

        /// <summary>
        /// Each flag is read from the pack again on every get.
        /// </summary>
        public bool RemoveAllNpc
        {
            get { return data["removeAllNpc"].AsBool(); }
        }

        public bool SpawnAllActionNpc
        {
            get { return data["spawnAllActionNpc"].AsBool(); }
        }

        public bool HideBuildingHovers
        {
            get { return data["hideBuildingHovers"].AsBool(); }
        }

        public bool RestoreCityTime
        {
            get { return data["restoreCityTime"].AsBool(); }
        }

        public bool MaximizeFloors
        {
            get { return data["maximizeFloors"].AsBool(); }
        }

        public override string ToString()
        {
            return string.Format("City RemoveAllNpc:{0}, SpawnAllActionNpc:{1}, HideBuildingHovers:{2}, RestoreCityTime:{3}, MaximizeFloors:{4}, Action:{5}",
                RemoveAllNpc, SpawnAllActionNpc, HideBuildingHovers, RestoreCityTime, MaximizeFloors, Action);
        }
    }

    public class AutomationStartupConfig
    {
        protected readonly LazyPack data;
        /// <summary>
        /// Created lazily from the terminator sub-object, like the StartupConfig sections.
        /// </summary>
        protected TerminatorConfig terminator;

        public AutomationStartupConfig(LazyPack data)
        {
            this.data = data;
        }

        public bool AutoStart
        {
            get { return data["autoStart"].AsBool(); }
        }

        public bool DisableCustomUpdates
        {
            get { return data["disableCustomUpdates"].AsBool(); }
        }

        public bool RecordFps
        {
            get { return data["recordFps"].AsBool(); }
        }

        public bool RecordMemory
        {
            get { return data["recordMemory"].AsBool(); }
        }

        /// <summary>
        /// Only checks that the key exists. Terminator still returns a config over an empty pack
        /// when it is missing, so check this first to tell a configured terminator from defaults.
        /// </summary>
        public bool HasTerminator
        {
            get { return data.Has("terminator"); }
        }

        public TerminatorConfig Terminator
        {
            get { return terminator ?? (terminator = new TerminatorConfig(StartupConfig.SubField(data, "terminator"))); }
        }

        public string Strategy
        {
            get { return data["strategy"].AsText(); }
        }

        public BRARIMEX.Collections.DynamicArray<string> Reports
        {
            get
            {
                // Builds a new array on every get, copying each element of a list or array value
                // as text; any other value gives an empty array, not a one-item list.
                var reports = new BRARIMEX.Collections.DynamicArray<string>();

                var value = data["reports"];
                if (value.IsList || value.IsArray)
                {
                    var iter = value.GetEnumerator();
                    while (iter.MoveNext())
                        reports.Add(iter.Current.AsText());
                }

                return reports;
            }
        }

        public bool HasReportType(string reportType)
        {
            // Rebuilds the whole Reports array on each call, then matches with
            // DynamicArray.Contains.
            return Reports.Contains(reportType);
        }

        public override string ToString()
        {
            // The nested terminator is only printed, and so only created, when its key is present.
            return string.Format("Automation AutoStart:{0}, DisableCustomUpdates:{1}, RecordFps:{2}, HasTerminator:{3}", 
                AutoStart, DisableCustomUpdates, RecordFps, HasTerminator ? "true\n"+Terminator : "false");
        }
    }

    public class TerminatorConfig
    {
        protected readonly LazyPack data;

        public TerminatorConfig(LazyPack data)
        {
            this.data = data;
        }

        /// <summary>
        /// The Has flags separate a set value from the default its getter returns when the key is
        /// absent.
        /// </summary>
        public bool HasStopAfterSeconds
        {
            get { return data.Has("stopAfterSeconds"); }
        }

        public float StopAfterSeconds
        {
            // 600 seconds when the key is missing.
            get { return data["stopAfterSeconds"].AsFloat(600f); }
        }

        public bool HasStopAfterLevel
        {
            get { return data.Has("stopAfterLevel"); }
        }

        public int StopAfterLevel
        {
            // 10 when the key is missing.
            get { return data["stopAfterLevel"].AsInt32(10); }
        }

        public bool HasMaxInactivityTimeInSeconds
        {
            get { return data.Has("maxInactivityTimeInSeconds"); }
        }

        public float MaxInactivityTimeInSeconds
        {
            // 180 seconds when the key is missing.
            get { return data["maxInactivityTimeInSeconds"].AsFloat(180f); }
        }

        public override string ToString()
        {
            return string.Format("BotTerminator HasStopAfterSeconds:{0}, StopAfterSeconds:{1}, StopAfterLevel:{2}, MaxInactivityTimeInSeconds:{3}", 
                HasStopAfterSeconds, StopAfterSeconds, StopAfterLevel, MaxInactivityTimeInSeconds);
        }

        public BotTerminator GetBotTerminator()
        {
            // Only stopAfterSeconds picks a custom terminator over the default. When it is
            // present, a missing level or inactivity value takes its getter default of 10 or 180.
            // When it is absent, both of those keys are ignored even if set.
            return HasStopAfterSeconds
                ? new BotTerminator(StopAfterSeconds, StopAfterLevel, MaxInactivityTimeInSeconds)
                : BotTerminator.CreateDefault();
        }
    }

    public class TimeStartupConfig
    {
        readonly LazyPack data;
        // Optional time speed scale factor
        public TimeStartupConfig(LazyPack data)
        {
            this.data = data;
        }

        public float Scale
        {
            // Defaults to 1 when the key is absent.
            get { return data["scale"].AsFloat(1f); }
        }

        public override string ToString()
        {
            return string.Format("Time Scale:{0}, ", Scale);
        }
    }

    public class GameStartupConfig
    {
        readonly LazyPack data;

        /// <summary>
        /// Separate from the automation section's terminator; each one reads its own terminator
        /// sub-object.
        /// </summary>
        protected TerminatorConfig terminator;

        public GameStartupConfig(LazyPack data)
        {
            this.data = data;
        }

        public int FrameRate
        {
            // An explicit frameRate wins; otherwise Unity's Application.isMobilePlatform picks 30
            // on mobile and 60 elsewhere.
            get { return data.Has("frameRate") ? data["frameRate"].AsInt32() : (UnityEngine.Application.isMobilePlatform ? 30 : 60); }
        }

        public bool CameraShow
        {
            get { return data["cameraShow"].AsBool(); }
        }

        public bool NoIntro
        {
            get { return data["noIntro"].AsBool(); }
        }

        public bool AllowSkipIntro
        {
            get { return data["allowSkipIntro"].AsBool(); }
        }

        public bool ShowFps
        {
            get { return data["showFps"].AsBool(); }
        }

        public bool HasTerminator
        {
            get { return data.Has("terminator"); }
        }

        public TerminatorConfig Terminator
        {
            get { return terminator ?? (terminator = new TerminatorConfig(StartupConfig.SubField(data, "terminator"))); }
        }

        public override string ToString()
        {
            return string.Format("Game FrameRate:{0}, CameraShow:{1}, NoIntro:{2}, AllowSkipIntro:{3}, ShowFps:{4}, HasTerminator:{5}",
                FrameRate, CameraShow, NoIntro, AllowSkipIntro, ShowFps, HasTerminator ? "true\n"+Terminator : "false");
        }
    }

    public class GameGraphicsConfig
    {
        readonly LazyPack data;
        public GameGraphicsConfig(LazyPack data)
        {
            this.data = data;
        }

        /// <summary>
        /// Reports whether fog was set at all; Fog below returns true when it was not.
        /// </summary>
        public bool HasFog
        {
            get { return data.Has("fog"); }
        }

        public bool Fog
        {
            get { return data.Has("fog") ? data["fog"].AsBool() : true; }
        }

        public override string ToString()
        {
            return string.Format("Graphics Fog:{0}, ", Fog);
        }
    }
}
