/*
 * Describes one construction piece a building offers: its type and index, which the assembly logic
 * matches, and the resource path that WriteResourceTree records under a new node for this entity.
 */
using System.Collections.Generic;
using Brineria.ResourceSystem;

namespace CityBuilder.Buildings.Wrappers
{
    public class ConstructionSiteEntity : IRequireResources
    {
        public ConstructionElementType constructionType;
        public int index;
        public string path;
        public List<int> usedIn;

        public void WriteResourceTree(ResourceNode node)
        {
            node = node.CreateNode(this);
            node.WritePath(path);
        }
    }
}
