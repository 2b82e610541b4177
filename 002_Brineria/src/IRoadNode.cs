using System;
using System.Collections.Generic;
using CityBuilder.Grid;
using UnityEngine;

/// <summary>
/// ICancelable from Reactive Extensions adds IsDisposed, so callers can check whether a road node
/// was disposed.
/// </summary>
public interface IRoadNode : IDisposable, INode, System.ComponentModel.INotifyPropertyChanged, System.Reactive.Disposables.ICancelable, BRARIMEX.INotifyDispose
{
    /// <summary>
    /// Information required to delete this road as quick as possible.
    /// </summary>
    GridCell RoadPosition { get; }
    void Connect(IRoadNode otherRoad);
    void RemoveConnection(IRoadNode roadNode);
    void Recalculate();
    List<INode> Connections { get; }
}
