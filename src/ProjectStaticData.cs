/*
 * Holds project-wide strings: text colour tags, menu and ebook audio clip names, and a social page
 * link.
 */
using UnityEngine;

public class ProjectStaticData : ScriptableObject {
    

    public string colorForNewWord = "[c85000]";

    public string colorText = "[FFFFFF]";
    
    public string mainMenuAudioClipName = "Theme01_Loop";

    public string overrideEbookAudioClipName = string.Empty;

    // === RUNNER ===
    public string facebookLink = "http://www.facebook.com/samplestudio";
}
