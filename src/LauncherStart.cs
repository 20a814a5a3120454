using UnityEngine;
using com.fennerel.Messages;

/// <summary>
/// Entry MonoBehaviour: builds LauncherContent and pumps its message queue once per frame.
/// </summary>
public class LauncherStart : MonoBehaviour
{
    LauncherContent launcherContent;

    // Use this for initialization
    void Start ()
    {
        launcherContent = new LauncherContent();        
    }
    
    // Update is called once per frame
    void Update ()
    {
        launcherContent.UpdateMessage();
    }
}
