using System;

namespace Brineria
{
    /// <summary>
    /// Numbering starts at 1, so default(CallSafetyType), 0, names no member.
    /// </summary>
    public enum CallSafetyType
    {
        Unsafe = 1,
        Safe = 2,
        FullySafe = 3,
    }

    /// <summary>
    /// Bits combine: Move | Rotate is 3.
    /// </summary>
    [Flags]
    public enum CameraGestureType : byte
    {
        None = 0,
        Move = 1,
        Rotate = 2,
        All = Move | Rotate,
        Any = All,
    }

    /// <summary>
    /// GetMaxTime and GetMaxVelocity on ICameraPointView take this type to pick which limit to
    /// report.
    /// </summary>
    public enum CameraPointViewConstraintType
    {
        None,
        Point,
        Distance,
        Direction,
    }

    /// <summary>
    /// [Serializable] lets Unity store the three constraint fields in scenes and assets.
    /// </summary>
    [Serializable]
    public struct CameraPointViewConstraints
    {
        public CameraPointViewConstraint defaults;
        public CameraPointViewConstraint distance;
        public CameraPointViewConstraint direction;
    }

    /// <summary>
    /// Starts at 1, so an unset DeployEnvironment (0) matches no member.
    /// </summary>
    public enum DeployEnvironment
    {
        None = 0,
        Local = 1,
        Development = 2,
        Integration = 3,
        QA = 4,
        Stage = 5,
        Live = 6,
    }

    public delegate bool FuncRoutineDelegate(ref object @yield);

    [Flags]
    public enum MessageStrategy
    {
        None = 0,
        Target = 1,
        Children = 2,
        Ancestor = 4,
    }

    /// <summary>
    /// Every named state below includes the Down bit 1: Press is 3, Release is 5 and Click is 7. So
    /// a test for Down also matches Press, Release and Click. Held (2) and Up (4) are the other two
    /// bits of those states; Single (8) is a press and release within one frame.
    /// </summary>
    [Flags]
    public enum MouseButtonState : byte
    {
        None = 0,
        Down = 1,
        Held = 2,
        Press = 3,
        Up = 4,
        Release = 5,
        Click = 7,
        Single = 8,
    }

    /// <summary>
    /// Event types of a reactive command.
    /// </summary>
    public static class ReactiveCommandEventType
    {
        /// <summary>
        /// These are const, so their values compile into callers. Changing one needs every user
        /// rebuilt.
        /// </summary>
        public const int AnyEvent = 0;
        public const int Executing = 1;
        public const int Executed = 2;
    }

    /// <summary>
    /// Ids come in blocks of 1000, and each _MAX is one past its block's last member. GAMEOBJECT
    /// events are 1001 to 1003, below GAMEOBJECT_MAX (1004).
    /// </summary>
    public enum RemoteEventID
    {
        GAMEOBJECT = 1000,
        GAMEOBJECT_ENABLE = 1001,
        GAMEOBJECT_DISABLE = 1002,
        GAMEOBJECT_DESTROY = 1003,
        GAMEOBJECT_MAX = 1004,
        TRANSFORM = 2000,
        TRANSFORM_PARENT_CHANGED = 2001,
        TRANSFORM_MAX = 2002,
        PHYSICS = 3000,
        PHYSICS_TRIGGER_ENTER = 3001,
        PHYSICS_TRIGGER_STAY = 3002,
        PHYSICS_TRIGGER_EXIT = 3003,
        PHYSICS_MAX = 3004,
    }

    /// <summary>
    /// Starts at 1; an unset RoutineState (0) is no member.
    /// </summary>
    public enum RoutineState
    {
        Play = 1,
        Stop = 2,
        Complete = 3,
    }

    public enum UIFocusEventType : byte
    {
        None = 0,
        PointerClick = 30,
        PointerDrag = 31,
    }

    public enum UnityPropertyType
    {
        None,
        Bool,
        Int,
        Float,
        Text,
        Vector,
        Color,
    }
}
