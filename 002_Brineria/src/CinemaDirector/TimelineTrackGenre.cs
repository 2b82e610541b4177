/*
 * Kinds of cutscene timeline tracks: global, actor, multi-actor, character and shot.
 */
namespace CinemaDirector
{
    public enum TimelineTrackGenre
    {
        GlobalTrack,
        ActorTrack,
        MultiActorTrack,
        CharacterTrack,
        ShotTrack
    }
}
