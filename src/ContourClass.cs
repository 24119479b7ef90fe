/*
 * Names the contour shapes that a contour set can ask for, grouped as circles, semicircles,
 * ellipses, numbered blobs, lines, spirals, S-curves, squiggle variants, letters and random
 * shapes. ContourSet reads and writes one of these through Serialization, and MAX is the last
 * member.
 */
using BGC.Study;

public enum ContourClass
{
    Circle_General,
    SemiCircle_General,

    Ellipse_General,
    Ellipse_V_Fixed,
    Ellipse_H_Fixed,
    Ellipse_R_Fixed,

    Blob_General,
    Blob_1,
    Blob_2,
    Blob_3,
    Blob_4,
    Blob_5,
    Blob_6,
    Blob_7,
    Blob_8,
    Blob_9,
    Blob_10,

    Line_General,
    Line_H,
    Line_V,

    Spiral_General,

    SCurve_General,

    Squiggle_General,
    Squiggle_H_Locked_LC,
    Squiggle_V_Locked_LC,
    Squiggle_H_Locked,
    Squiggle_V_Locked,
    Squiggle_H_Roving,
    Squiggle_V_Roving,
    Squiggle_R_Roving,

    Letter_General,
    Letter_P,
    Letter_B,
    Letter_Q,
    Letter_D,
    RandLetter,
    RandClosed_Easy,
    RandClosed_Hard,
    RandOpen,

    MAX
}
