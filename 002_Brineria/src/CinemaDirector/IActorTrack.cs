/*
 * Contract for a cutscene track that exposes the transform of one actor.
 */
namespace CinemaDirector
{
    using System.Runtime.CompilerServices;
    using UnityEngine;

    public interface IActorTrack
    {
        Transform Actor { get; }
    }
}
