/*
 * A scene object for one waypoint, filled from a module point entity. Load copies the ID, name,
 * local position and rotation, tag names, reference ID and layer. It then unpacks the entity's
 * waypoint-type bit flags into the boolean fields of the nested SceneWaypointType. At runtime,
 * Start picks a random height offset and colour and tints the child renderers with that colour.
 * Update then draws debug lines from this waypoint to each adjacent one at that height, so linked
 * waypoints can be seen apart in the scene view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


[Serializable]
public class SceneWaypoint : MonoBehaviour
{
    public int ID;
    [Serializable()]
    public class SceneWaypointType : ICloneable, ICloneable<SceneWaypointType>
    {
        public bool Entrance;
        public bool Exit;
        public bool Path;
        public bool Spawn;
        public bool Portal;
        public bool ModuleEntrance;
        public bool ModuleExit;
        public bool Roof;
        public bool Front;
        public bool WorkerInteraction;
        public bool ProfessionalInteraction;
        public bool MainBuildingEntrance;

        /// <summary>
        /// The untyped interface clone forwards to the typed Clone, so both give the same copy.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        public SceneWaypointType Clone()
        {
            // A field-by-field copy of all twelve flags, so changes to the copy leave the original
            // alone.
            return new SceneWaypointType()
            {
                Entrance = Entrance,
                Exit = Exit,
                Path = Path,
                Spawn = Spawn,
                Portal = Portal,
                ModuleEntrance = ModuleEntrance,
                ModuleExit = ModuleExit,
                Roof = Roof,
                Front = Front,
                WorkerInteraction = WorkerInteraction,
                ProfessionalInteraction = ProfessionalInteraction,
                MainBuildingEntrance = MainBuildingEntrance
            };
        }
    }

    public List<SceneWaypoint> adjacent = new List<SceneWaypoint>();
	public List<string> tags = new List<string>();
	public List<string> allowedProfs = new List<string>();
	[EnumFlags] 
	public Brineria.Game.Waypoints.WaypointsLayerCode layer = Brineria.Game.Waypoints.WaypointsLayerCode.Pedestrian;
    public SceneWaypointType type = new SceneWaypointType();

	/// <summary>
	/// Reads and writes the Unity object name, which is the name of the GameObject this component
	/// sits on.
	/// </summary>
	public string waypointName
	{
		get { return name; }
		set { name = value; }
	}

    private List<Renderer> renderers;

    private Color color;

    /// <summary>
    /// Each waypoint gets its own offset so lines drawn between overlapping waypoints do not hide
    /// each other.
    /// </summary>
    private float h;  // random height 
    public int interactionID;
	private void Start()
    {
        // Range(0, 0.5) on floats gives 0 to 0.5, so h falls between 0.25 and 0.75.
        h = 0.25F + UnityEngine.Random.Range(0.0F, 0.5F);
        // The integer Range(0, 5) returns 0 to 4, so each channel is one of 0, 0.25, 0.5, 0.75 or
        // 1, which allows 125 colours.
        color = new Color(UnityEngine.Random.Range(0, 5) * 0.25F, UnityEngine.Random.Range(0, 5) * 0.25F, UnityEngine.Random.Range(0, 5) * 0.25F);
        renderers = GetComponentsInChildren<Renderer>().ToList();
        renderers.ToList().ForEach(r =>
        {
            // Setting material on a renderer gives it its own material instance, so the tint stays
            // off the shared material.
            r.material.color = color;
        });
    }

    private void Update()
    {
        foreach (SceneWaypoint item in adjacent)
        {
            // Skips entries that were never assigned or whose objects were destroyed, since
            // destroyed Unity objects compare equal to null.
            if (item == null)
            {
                continue;
            }

            // A debug line lasts only one frame, so it is redrawn on every Update. Both ends are
            // raised by this waypoint's h, not the neighbour's.
            Debug.DrawLine(transform.position + new Vector3(0.0f, h, 0.0f), item.transform.position + new Vector3(0.0f, h, 0.0f), color);
        }
    }

    /// <summary>
    /// Overwrites the waypoint's state from the entity. It sets local position and rotation, so the
    /// result depends on the parent transform. Tags are replaced, not merged.
    /// </summary>
    public virtual void Load(Brineria.Game.ModulePointEntity entity)
    {
        ID = entity.ID;
        waypointName = entity.name;
        
        transform.localPosition = entity.position;
        transform.localEulerAngles = entity.rotation;
        
        // Converts the entity's tag value to a list of tag names, replacing any tags set before.
        tags = new List<string>(Brineria.TagUtility.Try(entity.tags).ToArrayOfNames());

		interactionID = entity.refId;
        
        layer = entity.WaypointLayer;

        Brineria.Game.Waypoints.WaypointType t = entity.waypointType;

        // Each flag is true when its bit is set in t, so several roles can hold at once. Front
        // comes from BuildingFront and Roof from BuildingRoof.
        type.Entrance = ((t & Brineria.Game.Waypoints.WaypointType.Entrance) != 0);
		type.Exit = ((t & Brineria.Game.Waypoints.WaypointType.Exit) != 0);
		type.Path = ((t & Brineria.Game.Waypoints.WaypointType.Path) != 0);
		type.Spawn = ((t & Brineria.Game.Waypoints.WaypointType.Spawn) != 0);
		type.Portal = ((t & Brineria.Game.Waypoints.WaypointType.Portal) != 0);
		type.ModuleEntrance = ((t & Brineria.Game.Waypoints.WaypointType.ModuleEntrance) != 0);
		type.ModuleExit = ((t & Brineria.Game.Waypoints.WaypointType.ModuleExit) != 0);
		type.Front = ((t & Brineria.Game.Waypoints.WaypointType.BuildingFront) != 0);
		type.Roof = ((t & Brineria.Game.Waypoints.WaypointType.BuildingRoof) != 0);
		type.ProfessionalInteraction = ((t & Brineria.Game.Waypoints.WaypointType.ProfessionalInteracion) != 0);
		type.WorkerInteraction = ((t & Brineria.Game.Waypoints.WaypointType.WorkerInteraction) != 0);
		type.MainBuildingEntrance = ((t & Brineria.Game.Waypoints.WaypointType.MainBuildingEntrance) != 0);
    }
}
