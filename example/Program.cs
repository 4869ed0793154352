using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: does the host's part as Unity would. It loads the scene "default", accepts the consent
/// dialog, presses tap-to-play, holds the pedal, drags the car to the green line's lane and away
/// from cars ahead, and prints what the game computed once a simulated second.
/// </summary>
public static class Program
{
    public static void Main()
    {
        DefaultScene.Register();
        SceneManager.LoadScene("default");
        Host.Frame();
        GDPRPopup.current?.PressOkay();
        Console.WriteLine("Consent: " + (PlayerPrefs.GetInt("gdprAccepted") == 1 ? "accepted" : "missing"));
        Host.Seconds(1.2f);
        UnityAdsScript.instance.tapToPlayButton.onClick.Invoke();
        DriveScript car = DriveScript.instance;
        Console.WriteLine($"Tap to play: driving={car.startedDriving}, battery {car.maxEnergy}, top speed {car.carMaxSpeed} km/h");

        float nextPrint = Mathf.RoundToInt(Time.unscaledTime + 0.5f);
        while (!car.gameOver && Time.unscaledTime < 120)
        {
            Input.Press(KeyCode.UpArrow);
            Steer(car);
            if (car.reviveBtnObject.activeSelf)
            {
                Console.WriteLine("Revive offered (" + car.causeOfDeath + "): no thanks");
                car.ReviveVideoDismiss();
            }
            Host.Frame();
            if (Time.unscaledTime >= nextPrint)
            {
                nextPrint += 1;
                Console.WriteLine($"t={Time.time,5:F1}s  {-car.transform.position.x,6:F0} m  {car.nowSpeed * 3.6f,5:F1} km/h  energy {100 * car.myEnergy / car.maxEnergy,5:F1} %  lane {car.touchLine:F1}  coins {CoinsPickedDuringGameplayScript.instance.pickedYet}  score {ScoreScript.instance.displayScore}");
            }
        }
        Input.Release(KeyCode.UpArrow);
        Host.Seconds(1.5f);
        if (car.gameWon) Console.WriteLine("Level complete: " + car.lostScoreObject.GetComponent<UnityEngine.UI.Text>().text);
        else Console.WriteLine($"Run ended: {car.lostCauseOfDeathText.text} {car.lostScoreObject.GetComponent<UnityEngine.UI.Text>().text}, {car.lostHighScoreObject.GetComponent<UnityEngine.UI.Text>().text}");
        Console.WriteLine($"Coins saved: {PlayerPrefs.GetInt("Coins", 50)}, rank: {PlayerPrefs.GetInt("Level")}, menu shown: {PlayerPrefs.GetString("WinMenuShowOption")}");
    }

    static int dragFrames;

    /// <summary>Drags a finger (the mouse) one lane toward the green line, or off a lane with a car close ahead.</summary>
    static void Steer(DriveScript car)
    {
        if (dragFrames > 0) { dragFrames--; if (dragFrames == 0) Input.SetMouse(false, Input.mousePosition); return; }
        float x = car.transform.position.x;
        int lane = Mathf.RoundToInt(car.touchLine), target = lane;
        var line = UnityEngine.Object.FindObjectsOfType<GreenLineScript>().FirstOrDefault(g => g.transform.position.x < x + 5 && g.transform.position.x > x - 60);
        if (line != null) target = line.myLine;
        bool Blocked(int l) => GameObject.FindGameObjectsWithTag("EnemyCar").Any(e => e.transform.position.x < x && e.transform.position.x > x - 30
            && Mathf.Abs(e.transform.position.z - GameManagerScript.instance.GetLineZ(l)) < 1f);
        if (Blocked(target)) target = Enumerable.Range(0, 4).OrderBy(l => Mathf.Abs(l - lane)).FirstOrDefault(l => !Blocked(l));
        if (target == lane) return;
        Input.SetMouse(true, new Vector3(540, 300, 0));
        Host.Frame();
        Input.SetMouse(true, new Vector3(540 + Math.Sign(target - lane) * Screen.width / 4f, 300, 0));
        dragFrames = 1;
    }
}
