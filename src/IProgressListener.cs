/*
 * Receives an integer progress value through a single method.
 */
using UnityEngine;
using UnityEngine.UI;

public interface IProgressListener
{
    void SetValue(int value);
}
