using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Test helpers: a fresh engine for each test and the example's scene "default", started as the
/// host starts it.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected SceneTest() { Host.Reset(); }
    public void Dispose() { Host.Reset(); }

    /// <summary>Loads "default", accepts consent and runs until the energy has charged.</summary>
    protected static DriveScript LoadDefault()
    {
        DefaultScene.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene("default");
        Host.Frame();
        GDPRPopup.current?.PressOkay();
        Host.Seconds(1.2f);
        return DriveScript.instance;
    }

    protected static DriveScript StartRun()
    {
        DriveScript car = LoadDefault();
        UnityAdsScript.instance.tapToPlayButton.onClick.Invoke();
        return car;
    }

    protected static void Drive(float seconds)
    {
        float end = Time.unscaledTime + seconds;
        while (Time.unscaledTime < end - 1e-4f) { Input.Press(KeyCode.UpArrow); Host.Frame(); }
    }
}
