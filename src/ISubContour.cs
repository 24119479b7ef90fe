using UnityEngine;

/// <summary>
/// Interface for whatever generates a contour polygon - shapes or characters.
/// Each contour generator has a set of sub-contours, which are normalized such that
/// 0 is the "start" and 1 is the "end" for non-closed contours. For closed contours,
/// 0 and 1 must be the same point.
/// </summary>
public interface ISubContour
{

    /// <summary>
    /// Does this sub-contour loop around to join up with the end again?
    /// </summary>
    bool IsClosed { get; }

    /// <summary>
    /// Get a particular position on this sub-contour. Usually t would go
    /// between 0 and 1, however larger values are also supported for curved
    /// primitives
    /// </summary>
    /// <param name="t">t = 0 is the start of the primitive, t = 1 is the end</param>
    /// <returns>a position on the primitive</returns>
    Vector2 GetPosition(float t);

    /// <summary>
    /// Get the tangent along any point of the primitive - i.e. midway along a
    /// straight line, it gives the direction of the line.
    /// </summary>
    /// <param name="t">t = 0 is the start of the primitive, t = 1 is the end</param>
    /// <returns>The tangent at point t</returns>
    Vector2 GetTangent(float t);

}
