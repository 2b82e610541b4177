/*
 * Contract for a cutscene track that exposes a list of actor transforms.
 */
namespace CinemaDirector
{
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    public interface IMultiActorTrack
    {
        List<Transform> Actors { get; }
    }
}
