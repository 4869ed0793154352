using System;
using Object = UnityEngine.Object;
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

    /// <summary>Runs frames, with the pedal held when asked, until done; fails after 3000 frames.</summary>
    protected static void Until(Func<bool> done, bool pedal = true)
    {
        for (int i = 0; !done(); i++)
        {
            Assert.True(i < 3000, "not reached within 3000 frames");
            if (pedal) Input.Press(KeyCode.UpArrow);
            Host.Frame();
        }
    }

    protected static void Drive(float seconds)
    {
        float end = Time.unscaledTime + seconds;
        while (Time.unscaledTime < end - 1e-4f) { Input.Press(KeyCode.UpArrow); Host.Frame(); }
    }
}

public static class Spawn
{
    /// <summary>An enemy car from the scene's road spawner, placed as the spawner places it.</summary>
    public static EnemyCarScript Enemy(float x, int line, bool undestroyable = false)
    {
        var spawner = Object.FindObjectsOfType<SpawnEnemiesOnRoadScript>()[0];
        GameObject prefab = undestroyable ? spawner.undestroyableEnemies[0] : spawner.enemies[0];
        var e = Object.Instantiate(prefab, new Vector3(x, 0.5f, 0), Quaternion.identity).GetComponent<EnemyCarScript>();
        e.line = line;
        e.MyStart();
        return e;
    }

    /// <summary>Removes the cars that the scene's spawners placed, for tests that place their own.</summary>
    public static void ClearTraffic()
    {
        foreach (EnemyCarScript e in Object.FindObjectsOfType<EnemyCarScript>()) Object.DestroyImmediate(e.gameObject);
    }
}
