/*
 * Converts a StaticPlayerQuest to and from a Quest element that holds the quest id and new flag as
 * attributes and one Task child per task, each with an id and step. ToObject rebuilds every task
 * tied to its parent quest and adds it, while ToXml writes the same layout back. Default lazily
 * creates one shared instance.
 */
using UnityEngine;
using System;
using System.Xml.Linq;

using Brineria.Game;
using Brineria.Xml;

public class StaticPlayerQuestXml : XConverter<StaticPlayerQuest>{

	protected static StaticPlayerQuestXml defaultConverter;

    public StaticPlayerQuestXml() : this("Quest") {}

	public XName xQuestID = "id";
    public XName xTask = "Task";
    public XName xTaskID = "id";
    public XName xTaskStep = "step";
    public XName xNew = "new";

    public StaticPlayerQuestXml(string name) : base (name) { }
    public StaticPlayerQuestXml(XName name) : base (name) { }

	public static StaticPlayerQuestXml Default{
        get{ return defaultConverter ?? (defaultConverter = new StaticPlayerQuestXml()); }
    }

	public override StaticPlayerQuest ToObject( XElement xml  ){

		int? questID = (int?)xml.Attribute(xQuestID);
		// Without an id no quest is built, so callers must handle null.
		if (questID == null)
			return null;
		
		StaticPlayerQuest quest = new StaticPlayerQuest( questID.Value);
		// If AsBool yields no value, the quest is treated as not new.
		quest.IsNew = xml.Attribute(xNew).AsBool() ?? false;

		var xTasks = xml.Elements(xTask);
		if (xTasks != null){
			foreach(var xT in xTasks){
				// A task missing its id or step falls back to 0 for that value.
				int taskID = (int?)xT.Attribute(xTaskID) ?? 0;
				StaticPlayerQuestTask task = new StaticPlayerQuestTask(quest, taskID);
				task.SetStep( (int?)xT.Attribute(xTaskStep) ?? 0 );
				quest.AddTask(task);
			}
		}
		
		return quest;
	}

	public override XElement ToXml( StaticPlayerQuest value ){

		XElement xml = new XElement( this.XName,
			new XAttribute(xQuestID, value.QuestEntityId)
		);

		// The flag is stored as 1 or 0 rather than true or false.
		xml.Add( new XAttribute(xNew, value.IsNew ? 1 : 0) );

		var tasks = value.GetTasks();
		if (tasks != null){
			foreach(var t in tasks){
				XElement xTask = new XElement( this.xTask,
					new XAttribute(xTaskID, t.TaskEntityId),
					new XAttribute(xTaskStep, t.Step)
				);

                xml.Add(xTask);
			}
		}

		return xml;
	}
	
}
