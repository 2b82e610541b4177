/*
 * Where configuration comes from; Default is 0.
 */
namespace Project.Game.Configuration
{
    public enum ConfigSourceType
    {
        Default,
        Local,
        Remote,
        AsSource,
    }
}
