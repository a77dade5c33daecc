/*
 * Applies the inspector-set fpsLimit as Unity's target frame rate at start.
 */
using UnityEngine;

public class TargetFrameRate : MonoBehaviour
{
    public int fpsLimit = 120;//目标120fps
    void Start()
    {
        Application.targetFrameRate = fpsLimit;
    }
}
