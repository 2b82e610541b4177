namespace Brineria.ResourceSystem
{
    /// <summary>
    /// Reference to a loaded game object asset; path names the asset it was made for.
    /// </summary>
    public class GameObjectReference : Reference
    {
        public readonly string path;

        public GameObjectReference()
        {
        }

        public GameObjectReference(string path)
        {
            this.path = path;
        }

        protected override void OnReferenceUpdate()
        {
        }
    }
}
