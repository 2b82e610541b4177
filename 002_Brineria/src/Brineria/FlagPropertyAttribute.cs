using System;
using UnityEngine;
using Enum = System.Enum;

namespace Brineria
{
  /// <summary>
  /// Attribute used to make a int or enum a nice looking multi-flag on the Inspector.
  /// </summary>
  public class FlagPropertyAttribute : PropertyAttribute
  {
    /// <summary>
    /// Carries no data; its presence on a field is the whole signal.
    /// </summary>
    public FlagPropertyAttribute() : base() { }
  }
}
