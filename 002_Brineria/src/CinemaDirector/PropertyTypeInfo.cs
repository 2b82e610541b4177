/*
 * Property value kinds a cutscene can handle, from scalars to vectors, colors and quaternions.
 */
namespace CinemaDirector
{
    using System;

    public enum PropertyTypeInfo
    {
        Color,
        Double,
        Float,
        Int,
        Long,
        None,
        Quaternion,
        Vector2,
        Vector3,
        Vector4
    }
}
