/*
 * Describes a contour built from sub-contours that can be resized, reoriented, regenerated, and
 * paired with a distractor contour.
 */
using System.Collections.Generic;

public interface IContour
{
    IEnumerable<ISubContour> GetSubContours();
    ISubContour GetSubContour(int index);
    UnityEngine.Vector2 GetBaseCellExtents(int gaborCount);
    int TranslateRequestedCount(int gaborCount);
    void SetOrientation(UnityEngine.Quaternion orientation);
    void Regenerate();
    void Reorient();
    IContour GetDistractor();
}
