/*
 * Converts a player job to a Job element holding the building id, the decor state and view
 * indices, and references to its job entity and module point. Each reference is written as an id
 * attribute when a positive id is known, or otherwise as a full nested element from JobEntityXml
 * or ModulePointEntityXml. ToObject mirrors this: it takes the attribute when present and
 * otherwise reads the first nested element.
 */
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
	public class PlayerJobXml : Brineria.Xml.XConverter<Brineria.Game.Jobs.PlayerJob>
	{
		public PlayerJobXml() : this("Job") { }
		public XName xID = "id";
		public XName xDecorStateIndex = "decorState";
		public XName xDecorViewIndex = "decorView";
		public XName xJobID = "job";
		public XName xBuilding = "building";
		public XName xPointID = "point";

		public PlayerJobXml(string name) : base(name) { }

		protected static PlayerJobXml defaultConverter;
		public static PlayerJobXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new PlayerJobXml()); }
		}

		public override Brineria.Game.Jobs.PlayerJob ToObject(XElement xml)
		{
			var retVal = new Brineria.Game.Jobs.PlayerJob();
			retVal.BuildingID = xml.Attribute(xBuilding).AsInt() ?? 0;
			// Both decor indices default to 0 when their attributes are missing.
			retVal.decorState = new DecorState{ stateIndex=xml.Attribute(xDecorStateIndex).AsInt() ?? 0, viewIndex=xml.Attribute(xDecorViewIndex).AsInt() ?? 0 };
			{	// get job
				var job = xml.Attribute(xJobID).AsInt();
				// The id attribute takes priority; the nested element is read only when the
				// attribute is absent.
				if (job.HasValue)
					retVal.JobEntityID = job.Value;
				else
					retVal.JobEntity = JobEntityXml.Default.ToFirstObject(xml);
			}
			{	// get point
				var point = xml.Attribute(xPointID).AsInt();
				if (point.HasValue)
					retVal.PointEntityID = point.Value;
				else
					retVal.PointEntity = ModulePointEntityXml.Default.ToFirstObject(xml);
			}
			return retVal;
		}
		public override XElement ToXml(Brineria.Game.Jobs.PlayerJob value)
		{
			var xml = new XElement(XName);
			// A linked Building object's id is preferred over the stored BuildingID.
			xml.Add(new XAttribute(xBuilding, value.Building != null ? value.Building.ID : value.BuildingID));
			xml.Add(new XAttribute(xDecorStateIndex, value.decorState.stateIndex));
			xml.Add(new XAttribute(xDecorViewIndex, value.decorState.viewIndex));
			if (value.JobEntity != null)
			{
				// An id of 0 or below means the entity has no usable id, so the whole entity is
				// embedded instead; ID 5 writes job="5", while ID 0 writes a nested element.
				if (value.JobEntity.ID > 0)
					xml.Add(new XAttribute(xJobID, value.JobEntity.ID));
				else
					xml.Add(JobEntityXml.Default.ToXml(value.JobEntity));
			}
			else if (value.JobEntityID > 0)
				xml.Add(new XAttribute(xJobID, value.JobEntityID));
			// The point follows the same rule. If there is neither a linked point nor a positive
			// id, nothing is written, and ToObject then falls back to
			// ModulePointEntityXml.Default.ToFirstObject.
			if (value.PointEntity != null)
			{
				if (value.PointEntity.ID > 0)
					xml.Add(new XAttribute(xPointID, value.PointEntity.ID));
				else
					xml.Add(ModulePointEntityXml.Default.ToXml(value.PointEntity));
			}
			else if (value.PointEntityID > 0)
				xml.Add(new XAttribute(xPointID, value.PointEntityID));
			return xml;
		}
	}
}
