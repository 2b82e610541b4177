/*
 * Converts a content quest to a Quest element holding the quest id, a new flag, a nested Entity
 * element from ContentQuestEntityXml, and one Task element per task with its id and step. Reading
 * rebuilds the quest from the nested Entity element, not from the id attribute, and returns null
 * when no quest entity comes back; PlayerQuestXml passes that null on.
 */
using System.Xml.Linq;
using Brineria.Xml;
using BRARIMEX.Extensions;

public class ContentPlayerQuestXml : Brineria.Xml.XConverter<Brineria.Game.ContentPlayerQuest>
{
    public ContentPlayerQuestXml() : this("Quest") { }
    public XName xQuestID = "id";
    public XName xTask = "Task";
    /// <summary>
    /// Shares the "id" name with xQuestID but is applied only to Task child elements.
    /// </summary>
    public XName xTaskID = "id";
    public XName xTaskStep = "step";
	public XName xEntity = "Entity";
    public XName xNew = "new";

    public ContentPlayerQuestXml(string name) : base(name) { }

	public ContentPlayerQuestXml(XName name) : base(name) { }

    public override Brineria.Game.ContentPlayerQuest ToObject(XElement xml)
    {
        Brineria.Game.ContentQuestEntity questEntity = ContentQuestEntityXml.Default.ToObject(xml.Element(xEntity));
        // Without a quest entity the ContentPlayerQuest cannot be constructed, so the whole quest
        // is skipped.
        if(questEntity == null)
            return null;

        var retVal = new Brineria.Game.ContentPlayerQuest(questEntity);
        // ToXml stores this flag as 1 or 0.
        retVal.IsNew = xml.Attribute(xNew).AsBool() ?? false;

        var playerTasks = xml.Elements(xTask);
        foreach (var xTasks in playerTasks)
        {
            if (xTasks == null) continue;
            // A missing task id or step becomes 0. Each task is tied to the quest through its
            // constructor and then registered with AddTask.
            int taskEntityId = (int?)xTasks.Attribute(xTaskID) ?? 0;
            
            var playerTask = new Brineria.Game.ContentPlayerTask(retVal, taskEntityId);
            playerTask.SetStep((int?)xTasks.Attribute(xTaskStep) ?? 0);
            retVal.AddTask(playerTask);
        }

        return retVal;
    }
    public override XElement ToXml(Brineria.Game.ContentPlayerQuest value)
    {
        var xml = new XElement(XName,
        new XAttribute(xQuestID, value.QuestEntityId.QuestID));
        xml.Add(new XAttribute(xNew, value.IsNew ? 1 : 0));

        // The Entity element is added only when the conversion returns one; without it, ToObject
        // has no entity to rebuild the quest from.
        var questEntityXml = ContentQuestEntityXml.Default.ToXml(value.QuestEntity as Brineria.Game.ContentQuestEntity);
		if (questEntityXml != null)
			xml.Add(questEntityXml);

        var taskDatas = value.GetTasks();
        if (taskDatas != null)
        {
            foreach (var taskData in taskDatas)
            {
                var xTasks = new XElement(xTask,
                    new XAttribute(xTaskID, taskData.TaskEntityId),
                    new XAttribute(xTaskStep, taskData.Step));

                xml.Add(xTasks);
            }
        }

        return xml;
    }
}
