/*
 * Enumerates the contour settings an adaptive algorithm can adjust, or None.
 */
using BGC.Study;

public enum ContourAdaptiveParameter
{
    None,
    OrientationJitter,
    SpatialJitter,
    Count,
    MAX
}
