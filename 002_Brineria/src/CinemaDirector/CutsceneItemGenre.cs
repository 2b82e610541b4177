/*
 * Kinds of cutscene items, such as actor, audio, camera shot, curve and component items.
 */
namespace CinemaDirector
{
    public enum CutsceneItemGenre
    {
        ActorItem,
        AudioClipItem,
        CameraShot,
        CurveClipItem,
        GlobalItem,
        MecanimItem,
        MultiActorCurveClipItem,
        TransformItem,
        ComponentItem
    }
}
