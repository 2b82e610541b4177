/*
 * Named group of route entries, stored in a table keyed by its name. The list starts empty and
 * cannot be replaced, though its contents can change.
 */
using Brineria.Data;
using BRARIMEX.Collections;

namespace Brineria.Game
{
    public class RouteSection : ITableEntity<string>
    {
        public readonly string name;
        public readonly DynamicArray<RouteInfo> routes;

        public RouteSection(string name)
        {
            this.name = name;
            routes = new DynamicArray<RouteInfo>();
        }

        #region Overrides of TableEntity<string>

        public string PrimaryKey
        {
            get { return name; }
        }

        #endregion
    }
}
