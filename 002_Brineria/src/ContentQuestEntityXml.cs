/*
 * Converts a content quest to and from an Entity element. The id, name, description and icon are
 * attributes. The content id, tasks and conditions are child elements handled by their own shared
 * converters, and reward items sit inside a Reward child. Reading links each task back to its
 * quest and fills the quest's lazy task, reward and condition lists, and writing emits the same
 * element layout.
 */
using Brineria.ResourceSystem;
using System.Xml.Linq;
using BRARIMEX.Collections;
using Brineria.Xml;
using System.Collections.Generic;
using Brineria.Game;
using Brineria.Game.Xml;
using Brineria.Game.Jobs;
 public class ContentQuestEntityXml : XConverter<ContentQuestEntity>
 {
         protected static ContentQuestEntityXml defaultConverter;
        public ContentQuestEntityXml()
            : this("Entity")
        {
            
        }
        public XName xID = "id";
        public XName xReward = "Reward";
        public XName xName = "name";
        public XName xDesc = "desc";
        public XName xIcon = "icon";

        public ContentQuestEntityXml(string name)
            : base(name)
        {

        }
        public static ContentQuestEntityXml Default { get { return defaultConverter ?? (defaultConverter = new ContentQuestEntityXml()); } }

        public override ContentQuestEntity ToObject(XElement xml)
        {
            ContentQuestEntity questEntity = new ContentQuestEntity();
            questEntity.ID = xml.Attribute(xID).AsInt() ?? 0;
            questEntity.Name = (string)xml.Attribute(xName) ?? string.Empty;
            questEntity.Description = (string)xml.Attribute(xDesc) ?? string.Empty;
            questEntity.IconPath = AssetUri.Parse((string)xml.Attribute(xIcon));
            questEntity.ContentId = XConverterExtensions.ToFirstObject<ContentQuestID>(ContentQuestIdXml.Default, xml);
            DynamicArray<ContentQuestTaskEntity> tasks = XConverterExtensions.ToDynamicArray<ContentQuestTaskEntity>(ContentQuestTaskEntityXml.Default, xml) ?? new DynamicArray<ContentQuestTaskEntity>();
            tasks.RemoveNulls();
            // Each task's QuestEntity is set to the quest being built, so tasks can reach their
            // parent after loading. Null entries are skipped.
            for (int i = 0, len = tasks.Count; i < len; i++)
            {
                ContentQuestTaskEntity task = tasks[i];
                if(task == null)
                {
                    continue;
                }
                task.QuestEntity = questEntity;
            }
            // The parsed lists are appended to the quest's lazy lists with AddRange rather than
            // assigned over them.
            questEntity.LazyTasks.AddRange(tasks);
            var rewardXml = xml.Element(xReward);
            // When the Reward child is missing, rewardXml is null, and a null result from the
            // converter falls back to an empty list.
            questEntity.LazyReward.AddRange(ProbableRewardItemXml.Default.ToObjectList<ProbableRewardItem>(rewardXml) ?? new List<ProbableRewardItem>());
            questEntity.LazyConditions.AddRange(GameConditionEntityXml.Default.ToObjectList<IGameConditionEntity>(xml) ?? new List<IGameConditionEntity>());

            return questEntity;
        }

        public override XElement ToXml(ContentQuestEntity value)
        {
            XElement xmlElement = new XElement(XName);
            xmlElement.Add(new XAttribute(xID, value.ID));
            xmlElement.Add(new XAttribute(xName, value.Name));
            xmlElement.Add(new XAttribute(xDesc, value.Description));
            xmlElement.Add(new XAttribute(xIcon, value.IconPath.AsText(true, true, true) ?? string.Empty));
            xmlElement.Add(ContentQuestIdXml.Default.ToXml(value.ContentId));
            ContentQuestTaskEntityXml.Default.SerializeTo(xmlElement, value.LazyTasks);
            //Reward
            var rewardXml = new XElement(xReward);
            // The Reward element is added even when LazyReward is empty. Rewards are written into
            // it rather than into the quest element, which matches where ToObject reads them.
            xmlElement.Add(rewardXml);
            ProbableRewardItemXml.Default.SerializeTo(rewardXml, value.LazyReward);
            GameConditionEntityXml.Default.SerializeTo(xmlElement, value.LazyConditions);
            return xmlElement;
        }
}
