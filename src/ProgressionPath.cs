/*
 * One serialized story-to-story step: the two story names, the step time, the time from the start
 * of the run, and the earned medal.
 */
using System;
using UnityEngine;

[Serializable]
public class ProgressionPath
{
    public string previousStoryID;

    public string nextStoryID;

    public float timeToComplete;

    public float timeToCompleteFromStart;

    public ProgressionManager.Medal earnedMedal;
}
