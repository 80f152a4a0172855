using UnityEngine;

[CreateAssetMenu(fileName = "New Super Story", menuName = "HardClimb/Super Story")]
public class SuperStory : ScriptableObject
{
    public string storyName;
    public GameObject startingBiomePrefab;
    public Material skybox;
}
