/*
 * Names cinematic assets as AssetUri values; each one has cinematic as its first part and differs
 * only by the asset name.
 */
using Brineria.ResourceSystem;
using UnityEngine;

namespace Brineria.Game 
{
    public static class GamePath
    {
        public static readonly AssetUri
            DefaulCityIntro = new AssetUri("cinematic", "intro-scene"),
            DefaultIslandIntro = new AssetUri("cinematic", "intro-default"),
            EngineerArrive = new AssetUri("cinematic", "engineer-arrive");
    }
}
