using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base interface for a node.
/// </summary>
public interface INode
{
    /// <summary>
    /// Holds INode values, so different kinds of node can link to each other.
    /// </summary>
    List<INode> Adjancent { get; }
    Vector3 Position { get; }
}
