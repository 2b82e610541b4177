/*
 * Provides in-game debug windows, each a nested GUIWindowBase subclass that sets its Name in the
 * constructor, builds any layout options in InitGUI, and redraws itself with immediate-mode
 * GUILayout calls on every DisplayGUI pass. They inspect or change the screen resolution, the uGUI
 * event system, the window system's game queue, building usage and the player save, gesture
 * recognizer thresholds, DLC packs and the last network save. Editable values follow one pattern:
 * draw a text field from the live value, and only when GUI.changed is set parse the text and write
 * it back. Anything that must outlive a pass, such as a selected filter, a built report or a
 * toggle, is kept in instance fields.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.IO;
using BRARIMEX.Collections;
using Brineria;
using Brineria.Collections;
using Brineria.Game;
using Brineria.Game.DLC;
using Brineria.Game.UI;
using Brineria.Game.UI.Windows;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using CityBuilder.Buildings.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Linq.Expressions;
using Layout = BRARIMEX.IMGUI.Layout;

public partial class DebugWindowContent : MonoBehaviour
{
    protected partial class ScreenWindow : GUIWindowBase
    {
        protected override void DisplayGUI()
        {
            base.DisplayGUI();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Size: ", maxLabelWidth);
            // The field is rebuilt from x every pass, so the typed text only survives because it
            // is parsed back into x below once GUI.changed is set.
            var xx = GUILayout.TextField(x.ToString("D"));
            GUILayout.Label("x", DoNotExpandWidth);
            var yy = GUILayout.TextField(y.ToString("D"));

            // GUI.changed can also be set by controls drawn earlier in this pass. Re-parsing
            // unchanged text gives back the same number, so that does no harm.
            if (GUI.changed)
            {
                // int.TryParse writes 0 when parsing fails, so clearing a field or typing letters
                // sets that size to 0 until it is edited again or Revert is pressed.
                int.TryParse(xx, out x);
                int.TryParse(yy, out y);
            }

            // The toggle's result is written to Screen.fullScreen on every pass, so clicking it
            // switches the mode at once, without pressing Apply.
            Screen.fullScreen = GUILayout.Toggle(Screen.fullScreen, "Full");
            if (GUILayout.Button("Apply"))
            {
                // Applies the typed size together with the current full-screen flag.
                Screen.SetResolution(x, y, Screen.fullScreen);
            }

            if (GUILayout.Button("Revert"))
            {
                // Discards any typed size by reloading x and y from the real screen size.
                UpdateScreenValues();
            }
            GUILayout.EndHorizontal();

            GUILayout.Label("Resolutions: ");
            // The width, height and rate fields in each row only display values, because their
            // returned text is thrown away. Each row's own Apply button switches to that mode,
            // including its refresh rate.
            foreach (var resolution in Screen.resolutions)
            {
                GUILayout.BeginHorizontal();
                GUILayout.TextField(resolution.width.ToString("D"));
                GUILayout.Label("x", DoNotExpandWidth);
                GUILayout.TextField(resolution.height.ToString("D"));
                GUILayout.Label("Rate: ", DoNotExpandWidth);
                GUILayout.TextField(resolution.refreshRate.ToString("D"));

                if (GUILayout.Button("Apply"))
                {
                    Screen.SetResolution( resolution.width, resolution.height, Screen.fullScreen, resolution.refreshRate );
                }

                GUILayout.EndHorizontal();
            }
        }

        /// <summary>
        /// Copies the live screen size into the editable fields; Revert calls it to throw away
        /// typed values.
        /// </summary>
        protected void UpdateScreenValues()
        {
            x = Screen.width;
            y = Screen.height;
        }
    }

    protected class EventSystemWindow : GUIWindowBase
    {
        public EventSystemWindow()
        {
            Name = "EventSystem [uGUI]";
        }

        protected override void DisplayGUI()
        {
            base.DisplayGUI();

            // Unity's bool conversion is false both for null and for a destroyed object, so
            // nothing is drawn when no event system is active.
            if( EventSystem.current )
            {
                // Shows the event system's ToString text.
                GUILayout.TextArea( string.Format( "{0}", EventSystem.current ) );
            }
        }
    }

    protected class GameQueueDataWindow : GUIWindowBase
    {
        public GameQueueDataWindow()
        {
            Name = "Game queue";
        }

        protected override void DisplayGUI()
        {
            base.DisplayGUI();

            // There may be no queue yet, for example before the window system sets one up. The
            // window then draws nothing beyond the base content.
            var queue = Brineria.UI.WindowSystem.Mono.Queue;
            if( queue == null )
            {
                return;
            }

            using( var writer = new MemoryWriter() )
            {
                foreach( var obj in queue )
                {
                    // Each entry starts with a marker for its state: "|" queued, ">" running, "#"
                    // complete, "?" for any other value.
                    switch( obj.State )
                    {
                    case GameQueueObjectState.InQueue:
                        writer.Write( "|" );
                        break;
                    case GameQueueObjectState.InAction:
                        writer.Write( ">" );
                        break;
                    case GameQueueObjectState.Complete:
                        writer.Write( "#" );
                        break;
                    default:
                        writer.Write( "?" );
                        break;
                    }

                    writer.Write( " pri: ");
                    writer.Write( obj.Priority );
                    writer.Write( " delay: " );
                    // The cast picks the writer's double overload for the delay.
                    writer.Write( (double)obj.Delay );
                    writer.Write( " ctx: " );
                    writer.Write( obj.Context );
                    writer.Write( " func: " );
                    // The cast makes the writer use its object overload for the delegate.
                    writer.Write( (object)obj.Func );
                }

                // A null result from the writer is shown as "<empty>".
                GUILayout.TextArea( writer.ToString( ) ?? "<empty>", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) );
            }
        }
    }

    protected class CityDataWindow : GUIWindowBase
    {
        private string report = string.Empty;
        private string save = string.Empty;
        protected BuildingClass? selectedClass;

        public CityDataWindow()
        {
            Name = "City status";
        }

        protected override void DisplayGUI()
        {
            base.DisplayGUI();

            GUILayout.BeginHorizontal( GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) );
                GUILayout.BeginVertical( GUILayout.ExpandHeight(true), GUILayout.Width(100) );
                    // The toggle reads as on whenever no class is selected. While on, it returns
                    // true on every pass, so the report is rebuilt each frame for as long as "All"
                    // stays selected.
                    if( GUILayout.Toggle( !selectedClass.HasValue, "All", GUILayout.Width(95) ) )
                    {
                        report = DumpReport( it => true );
                        selectedClass = null;
                    }

                    foreach( var value in Enum.GetValues( typeof( BuildingClass ) ) )
                    {
                        // The enum value is boxed, so it is unboxed through int to get the
                        // BuildingClass used in comparisons and in the filter closure.
                        var c = (BuildingClass)(int)value;
                        // Only a toggle that returns true changes state. Clicking the class that
                        // is already selected turns the toggle off, returns false, and leaves the
                        // selection as it was.
                        if( GUILayout.Toggle( selectedClass == c, value.ToString(), GUILayout.Width(95) ) )
                        {
                            selectedClass = c;
                            // Each lambda captures its own c, so the filter matches only this
                            // class and skips null entries.
                            report = DumpReport( it => it != null && it.Category == c );
                        }
                    }
                GUILayout.EndVertical();
                GUILayout.TextArea( report, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) );
            GUILayout.EndHorizontal();

            if( GUILayout.Button( "Show save" ) )
            {
                // The XML is built only when the button is pressed and kept in save, so later
                // passes reuse the same text.
                save = GameService.Active.SaveService.PlayerSaveToXml( GameService.Active.PlayerService.Save );
            }

            // The save text is drawn in blocks of at most 15000 characters, one TextArea per
            // block. An empty save produces no blocks.
            var blocks = SplitByLength( save, 15000 ).ToList();
            foreach( var block in blocks )
            {
                GUILayout.TextArea( block, GUILayout.ExpandWidth( true ), GUILayout.ExpandHeight( true ) );
            }
        }

        /// <summary>
        /// Slices str into consecutive pieces of up to maxLength characters, with only the last
        /// piece shorter. For example, 35000 characters with maxLength 15000 give pieces of 15000,
        /// 15000 and 5000. maxLength must be above zero for the index to advance.
        /// </summary>
        public static IEnumerable<string> SplitByLength( string str, int maxLength )
        {
            for( int index = 0; index < str.Length; index += maxLength )
            {
                yield return str.Substring( index, Math.Min( maxLength, str.Length - index ) );
            }
        }

        /// <summary>
        /// Builds a text report of every GameData building that passes filter. The first pooled
        /// builder collects per-building counts and the unused list, and the second holds the
        /// totals line, which ends up first in the output. Both builders and the temporary array
        /// are taken from pools and handed back before returning.
        /// </summary>
        private string DumpReport( Predicate<BuildingEntity> filter )
        {
            var allBuildings = StringBuilderPool.Lazy.Get();
            var unusedBuildings = StringBuilderPool.Lazy.Get();

            allBuildings.AppendLine( "    Usage" );
            allBuildings.AppendLine( "Count : Name (ID)\n" );

            var city = Brineria.GameService.ActivePlayer.City.Entity;
            var unused = DynamicArray<BuildingEntity>.Lazy.Get();
            var allBuildingCount = 0;
            foreach( var building in GameData.Buildings )
            {
                if( !filter( building ) )
                    continue;

                ++allBuildingCount;
                // A count of zero or less puts the building in the unused list instead of the
                // usage list.
                var count = city.GetBuildingCount( building.ID );
                if( count <= 0 )
                {
                    unused.Add(building);
                    continue;
                }

                allBuildings.AppendFormat( "{0} : {1} ({2})\n", count, building.Name, building.ID );
            }

            if( unused.Count > 0 )
            {
                allBuildings.AppendLine( "\n   Unused buildings:");
                allBuildings.AppendLine( "Name (ID)\n" );
                foreach( var building in unused )
                {
                    allBuildings.AppendFormat( "{0} ({1})\n", building.Name, building.ID );
                }
            }

            // Total counts only buildings that passed the filter. With 10 matching buildings of
            // which 3 are never built, it reads "Total: 10, Unused: 3".
            unusedBuildings.AppendFormat( "Total: {0}, Unused: {1}\n", allBuildingCount, unused.Count );
            DynamicArray<BuildingEntity>.Lazy.Return( unused );

            // The totals text comes first, then a blank line, then the usage and unused lists.
            // GetTextBeforeReturn takes each builder's text before the builder goes back to the
            // pool.
            return StringBuilderPool.Lazy.GetTextBeforeReturn( unusedBuildings ) + "\n" + StringBuilderPool.Lazy.GetTextBeforeReturn( allBuildings );
        }
    }

    protected class GesturesWindow : GUIWindowBase
    {
        protected GUILayoutOption maxLabelWidth;

        public GesturesWindow()
        {
            Name = "Gestures";
        }

        protected override void InitGUI()
        {
            base.InitGUI();

            maxLabelWidth = GUILayout.MaxWidth( 150f );
        }

        protected override void DisplayGUI()
        {
            base.DisplayGUI();

            // Tunable fields are drawn only for pinch, twist and drag recognizers. Any other
            // recognizer gets only its name and type, and an empty indented box.
            foreach( var g in FingerGestures.RegisteredGestureRecognizers )
            {
                GUILayout.Label( string.Format( "{0} [{1}]", g.name, g.GetType() ) );
                ++IndentLevel;
                GUILayout.BeginVertical( ( GUI.skin ).box );
                if( g is PinchRecognizer )
                {
                    DisplayPinch( g as PinchRecognizer );
                }
                else
                if( g is TwistRecognizer )
                {
                    DisplayTwist( g as TwistRecognizer );
                }
                else
                if( g is DragRecognizer )
                {
                    DisplayDrag( g as DragRecognizer );
                }
                GUILayout.EndVertical();
                --IndentLevel;
            }
        }

        private void DisplayDrag( DragRecognizer value )
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label( "MoveTolerance", maxLabelWidth );
            // The value is shown with the "F" format, two decimals by default. Once GUI.changed is
            // set for any reason, the shown text is parsed back, so what is written is that
            // two-decimal form.
            var MoveTolerance = GUILayout.TextField( value.MoveTolerance.ToString( "F" ) );
            GUILayout.EndHorizontal();

            if( !GUI.changed )
                return;

            float convertedValue;
            // Text that fails to parse leaves the recognizer's value as it was.
            if( float.TryParse( MoveTolerance, out convertedValue ) )
                value.MoveTolerance = convertedValue;
        }

        private void DisplayPinch( PinchRecognizer value )
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label( "MinDOT", maxLabelWidth );
            var MinDOT = GUILayout.TextField( value.MinDOT.ToString("F") );
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label( "MinDistance", maxLabelWidth );
            var MinDistance = GUILayout.TextField( value.MinDistance.ToString("F") );
            GUILayout.EndHorizontal();

            // Both fields are checked after a single change test. Each is parsed on its own, so
            // one bad entry does not stop the other from being written.
            if( !GUI.changed )
                return;

            float convertedValue;
            if( float.TryParse( MinDOT, out convertedValue ) )
                value.MinDOT = convertedValue;

            if( float.TryParse( MinDistance, out convertedValue ) )
                value.MinDistance = convertedValue;
        }

        private void DisplayTwist( TwistRecognizer value )
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label( "MinDOT", maxLabelWidth );
            var MinDOT = GUILayout.TextField( value.MinDOT.ToString( "F" ) );
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label( "MinRotation", maxLabelWidth );
            var MinRotation = GUILayout.TextField( value.MinRotation.ToString( "F" ) );
            GUILayout.EndHorizontal();

            // As for pinch, each field is parsed on its own, and a failed parse keeps the previous
            // value.
            if( !GUI.changed )
                return;

            float convertedValue;
            if( float.TryParse( MinDOT, out convertedValue ) )
                value.MinDOT = convertedValue;

            if( float.TryParse( MinRotation, out convertedValue ) )
                value.MinRotation = convertedValue;
        }
    }

    protected class DlcWindow : GUIWindowBase
    {
        protected bool showPacksInfo;
        protected GUILayoutOption maxLabelWidth;
        protected GUILayoutOption maxButtonWidth;
        protected LazyService<DlcService> lazyDlc;

        public DlcWindow()
        {
            Name = "DLC";
        }

        protected override void InitGUI()
        {
            base.InitGUI();

            maxLabelWidth = GUILayout.MaxWidth( 150f );
            maxButtonWidth = GUILayout.MaxWidth( 200f );
        }

        protected override void DisplayGUI()
        {
            // The DLC service is fetched on every pass through the lazy wrapper. All the rows
            // below read or act on it.
            var dlc = lazyDlc.Service;

            using( Layout.Horizontal() )
            {
                GUILayout.Label( "Deploy", maxLabelWidth );
                GUILayout.Label( GameEnv.DeployEnv.ToString() );
            }

            using( Layout.Horizontal() )
            {
                if( GUILayout.Button( "Download Packs" ) )
                {
                    dlc.DownloadLatestPacks();
                }

                if( GUILayout.Button( "Clear Cache" ) )
                {
                    // Clears the asset cache through the static AssetCacheSystem, separate from
                    // the DLC service.
                    AssetCacheSystem.ClearCache();
                }
            }

            using( Layout.Horizontal() )
            {
                GUILayout.Label( "Packs URL: ", maxLabelWidth );
                GUILayout.TextField( dlc.GetPacksBaseUrl() );
            }

            // The JSON index of local packs is built and shown only while this toggle is on.
            showPacksInfo = GUILayout.Toggle( showPacksInfo, "Local Packs Info" );
            if( showPacksInfo )
            {
                GUILayout.TextArea( dlc.DlcPacks.Index.ToJson(true) );
            }
        }
    }

    protected class AwsWindow : GUIWindowBase
    {
        protected bool showPacksInfo;
        protected GUILayoutOption maxLabelWidth;
        protected GUILayoutOption maxButtonWidth;
        protected LazyService<Brineria.Game.Controllers.SaveController> lazySaveController;

        public AwsWindow()
        {
            Name = "AWS";
        }

        protected override void InitGUI()
        {
            base.InitGUI();

            maxLabelWidth = GUILayout.MaxWidth( 150f );
            maxButtonWidth = GUILayout.MaxWidth( 200f );
        }

        protected override void DisplayGUI()
        {
            var saveController = lazySaveController.Service;

            // Each field read below comes from the save controller's last network save.
            var networkSave = saveController.LastNetworkSave;

            GUILayout.Label( "Network Save" );

            using( Layout.Horizontal() )
            {
                DateTime time = networkSave.time;
                GUILayout.Label( "Time:", maxLabelWidth );
                // A default DateTime means no time was recorded, so the field is left empty
                // instead of showing midnight.
                GUILayout.TextField( time != default( DateTime ) ? time.ToString( "HH:mm:ss" ) : string.Empty );
            }

            using( Layout.Horizontal() )
            {
                GUILayout.Label( "Size (bytes):", maxLabelWidth );
                GUILayout.TextField( networkSave.size.ToString() );
            }

            using( Layout.Horizontal() )
            {
                GUILayout.Label( "Result:", maxLabelWidth );
                // info and saveText may be null; each is shown as an empty string in that case.
                GUILayout.TextArea( networkSave.info != null ? networkSave.info.ToString() : string.Empty );
            }

            using( Layout.Horizontal() )
            {
                GUILayout.Label( "Contents:", maxLabelWidth );
                GUILayout.TextField( networkSave.saveText ?? string.Empty );
            }
        }
    }
}
