/*
 * Static quest task definition with a skip price, made with or without its parent
 * StaticQuestEntity; ToString appends "SkipPrice: <value>" on a new line after the base text.
 */
namespace Brineria.Game
{
    using System.Text;
    public class StaticQuestTaskEntity : QuestTaskEntityBase
    {
        public StaticQuestTaskEntity(int id, StaticQuestEntity staticQuest) : base(id, staticQuest)
        {
        }
        public StaticQuestTaskEntity(int id) : base(id)
        {
        }

        public int SkipPrice { get; set; }
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(base.ToString());
            builder.AppendLine();
            builder.Append("SkipPrice: "); builder.Append(this.SkipPrice);
            return builder.ToString();
        }
    }
}
