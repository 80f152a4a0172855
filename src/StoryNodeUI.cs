/*
 * Fills a progression node's texts: the two story names, the time as hh:mm:ss through
 * ProgressionManager.FormatTime, and the medal name, left empty for None.
 */
using TMPro;
using UnityEngine;

public class StoryNodeUI : MonoBehaviour
{
    public TMP_Text storyANameText;
    public TMP_Text storyBNameText;
    public TMP_Text timeText;
    public TMP_Text medalText;

    public void Setup(string storyAName, string storyBName, float time, ProgressionManager.Medal medal)
    {
        storyANameText.text = storyAName;
        storyBNameText.text = storyBName;
        timeText.text = ProgressionManager.FormatTime(time);
        if (medal != ProgressionManager.Medal.None)
            medalText.text = medal.ToString();
        else
            medalText.text = "";
        
    }
}
