using UnityEngine;

/// <summary>
/// The tap-to-play button starts the run; the end-of-run menu is shown in its "lost" or "won" form.
/// </summary>
public class TapToPlayScript : MonoBehaviour
{
    public static TapToPlayScript instance;

    public GameObject winMenu;
    public GameObject wonObject;
    public GameObject lostObject;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Handler of the tap-to-play button.
    /// </summary>
    public void TapToPlay()
    {
        DriveScript.instance.StartGame();
        CanvasSoundsScript.instance.ChangeSoundtrack("gameplay");
    }

    /// <summary>
    /// Shows or hides the end-of-run menu in the form saved under WinMenuShowOption.
    /// </summary>
    public void EnableWinMenu(bool show)
    {
        winMenu.SetActive(show);
        if (!show) return;
        bool won = PlayerPrefs.GetString("WinMenuShowOption") == "won";
        if (wonObject) wonObject.SetActive(won);
        if (lostObject) lostObject.SetActive(!won);
    }
}
