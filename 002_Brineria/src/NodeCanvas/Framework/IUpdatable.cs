namespace NodeCanvas.Framework{
    /// <summary>
    /// Anything that requires Updates
    /// </summary>
    public interface IUpdatable{
        void Update();
    }
}
