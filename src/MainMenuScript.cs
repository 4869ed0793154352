using UnityEngine;

/// <summary>
/// The menu: when it opens it starts the menu music and asks for consent where it is missing.
/// </summary>
public class MainMenuScript : LevelChangerScript
{
    void Start()
    {
        CanvasSoundsScript.instance.ChangeSoundtrack("menu");
        StartCoroutine(SingletonScript.instance.CheckGDPR());
    }
}
