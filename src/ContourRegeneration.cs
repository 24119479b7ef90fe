/*
 * Selects what a contour set regenerates; None is the default and is never serialized.
 */
using BGC.Study;

public enum ContourRegeneration
{
    None,
    Orientation,
    Contour,
    MAX
}
