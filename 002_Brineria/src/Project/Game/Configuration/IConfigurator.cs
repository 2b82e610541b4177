using System;
using Brineria.Game.ResourceSystem;
using Brineria.ResourceSystem;

namespace Project.Game.Configuration
{
    /// <summary>
    /// Takes config data for a config ID and culture and applies it, at once or, when Deffered,
    /// on Complete.
    /// </summary>
    public interface IConfigurator : IDisposable
    {
        event Action<ContentConfigID> BeforeFirstApply;

        bool Deffered { get; set; }

        void UseConfig(ContentConfigID configID, Culture culture, string data);
        void UseConfig(ContentConfigID configID, Culture culture, BinaryPack binaryPack, AssetUri uri);
        void DeleteData(ContentConfigID configID);
        void Complete();
    }
}
