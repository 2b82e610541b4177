/*
 * Core contracts shared across the game: component lifetimes, camera point views, focus handling,
 * commands, device input, jobs, loaders, logic bound to a subject, stored preferences and tickets.
 * IRuntimeComponent layers an ID and active and alive flags on top of enable/disable,
 * initialization and disposal, and IRemoteComponent adds the Unity GameObject it is bound to.
 * Several members return a bool with the result in an out parameter, so a caller can tell a
 * missing value from a default one.
 */
using System;
using UnityEngine;

namespace Brineria
{
    /// <summary>
    /// Base component that can be enabled or disabled.
    /// </summary>
    public interface IComponent
    {
        bool Enabled { get; set; }
    }

    /// <summary>
    /// Component that needs initialization.
    /// </summary>
    public interface IInitializeComponent
    {
        void Initialize();
    }

    /// <summary>
    /// Component that lives at runtime.
    /// </summary>
    public interface IRuntimeComponent : IDisposable, IComponent, IInitializeComponent
    {
        int ComponentID { get; }
        bool Active { get; }
        bool IsAlive { get; }
    }

    /// <summary>
    /// Runtime component bound to a game object.
    /// </summary>
    public interface IRemoteComponent : IDisposable, IComponent, IRuntimeComponent, IInitializeComponent
    {
        GameObject GameObject { get; }
    }

    public interface ICameraPointView
    {
        bool Enabled { get; set; }
        /// <summary>
        /// The bool-plus-out pattern lets a caller tell a view that supplies no point from one
        /// whose point is Vector3.zero.
        /// </summary>
        bool GetPoint(out Vector3 value);
        bool GetPivot(out Vector3 value);
        bool GetDirection(out Vector3 value);
        bool GetDistance(out float value);
        /// <summary>
        /// The constraint type picks which limit is read; None is also a value a caller can pass.
        /// </summary>
        bool GetMaxTime(CameraPointViewConstraintType type, out float value);
        bool GetMaxVelocity(CameraPointViewConstraintType type, out float value);
        void Recalculate(CameraControl view);
    }

    public interface ICanFocus
    {
        bool Focusable { get; set; }
        bool Focus();
        bool Blur();
    }

    public interface ICommand
    {
        void Execute();
        bool CanExecute();
    }

    /// <summary>
    /// Command which notifies subscribers about its execution.
    /// </summary>
    public interface IReactiveCommand : ICommand
    {
        /// <summary>
        /// eventType takes a ReactiveCommandEventType constant: AnyEvent 0, Executing 1 or Executed
        /// 2. Action is untyped, so the delegate type it must have is set by the implementation.
        /// </summary>
        void Subscribe(int eventType, object action);
        void Unsubscribe(int eventType, object action);
    }

    /// <summary>
    /// Abstraction over mouse and touch input.
    /// </summary>
    public interface IDeviceInput
    {
        Vector3 MousePosition { get; }
        Vector3 MouseScrollDelta { get; }
        bool GetMouseButton(int button);
        bool GetMouseButtonUp(int button);
        bool GetMouseButtonDown(int button);
        int TouchCount { get; }
        /// <summary>
        /// Touch is Unity's touch struct; valid indexes run from 0 to TouchCount - 1.
        /// </summary>
        Touch GetTouch(int index);
    }

    public interface IExecutionCall
    {
        /// <summary>
        /// Receives a slice of the array: size entries starting at offset.
        /// </summary>
        void Invoke(Action[] array, int offset, int size);
    }

    public interface IFocusAware
    {
        void WillGetFocus(FocusScope scope);
    }

    public interface IFocusProxy
    {
        object FocusElement { get; }
    }

    public interface IFocusReceiver
    {
        void GotFocus(FocusScope scope);
        void LostFocus(FocusScope scope);
    }

    public interface IFocusRule
    {
        bool CanGetFocus(FocusScope scope);
        /// <summary>
        /// Other is untyped, so any element can be passed as the competing focus target.
        /// </summary>
        bool CanLoseFocus(FocusScope scope, object other);
    }

    public interface IFocusTransferReceiver
    {
        void TransferScope(FocusScope activeScope, FocusScope nextScope);
    }

    public interface IHaveEntityStatus
    {
        EntityStatus EntityStatus { get; }
    }

    public interface IHaveTags
    {
        IObjectWithTags Tags { get; }
    }

    public interface IObjectWithTags
    {
        int Count { get; }
        bool Contains(Tag value);
        bool IsSubsetOf(IObjectWithTags other);
        bool Overlaps(IObjectWithTags other);
    }

    public interface IJob : IDisposable
    {
        float Progress { get; }
        void Run();
    }

    public interface ILoader
    {
        /// <summary>
        /// The event passes the loader itself, so one handler can serve several loaders.
        /// </summary>
        event Action<ILoader> Completed;
        string Name { get; }
        void Load();
    }

    public interface ILogic : IDisposable
    {
        object Subject { get; set; }
    }

    public interface ILogic<T> : IDisposable, ILogic
    {
        /// <summary>
        /// New hides the object-typed Subject of ILogic with a typed one; an implementation has to
        /// provide both.
        /// </summary>
        new T Subject { get; set; }
    }

    /// <summary>
    /// Stored player preference value.
    /// </summary>
    public interface IPlayerPref<T>
    {
        T Value { get; set; }
        bool HasValue { get; }
        /// <summary>
        /// When the caller passes nothing, defaultValue is default(T), such as 0, false or null.
        /// </summary>
        T GetValue(T defaultValue = default(T));
        void SetValue(T value);
        void Delete();
    }

    public interface ITicket : IDisposable
    {
        bool IsActive { get; set; }
    }
}
