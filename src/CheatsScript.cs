/*
 * Interface handlers that write a coin, gem or level value typed into a text field to PlayerPrefs,
 * and load the "cheats" or "menu" scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CheatsScript : MonoBehaviour
{
    public Text cheatText;

    public void SubmitCheat()
    {
        string s = cheatText.text;
        // Keywords are checked in the order coins, gems, rank. The keyword is removed and the rest
        // parsed, so "coins500" sets Coins to 500. Text that fails to parse writes nothing.
        if (s.Contains("coins"))
        {
            int coins = 0;
            if (int.TryParse(s.Replace("coins", string.Empty), out coins))
            {
                PlayerPrefs.SetInt("Coins", coins);
            }
        }
        else if (s.Contains("gems"))
        {
            int gems = 0;
            if (int.TryParse(s.Replace("gems", string.Empty), out gems))
            {
                PlayerPrefs.SetInt("Gems", gems);
            }
        }
        else if (s.Contains("rank"))
        {
            int rank = 0;
            if (int.TryParse(s.Replace("rank", string.Empty), out rank))
            {
                // The "rank" keyword is stored under the "Level" key.
                PlayerPrefs.SetInt("Level", rank);
            }
        }
        // The field is cleared whether or not anything matched.
        cheatText.text = string.Empty;
    }

    public void LoadCheatsLevel()
    {
        SceneManager.LoadScene("cheats");
    }

    public void LoadMenuLevel()
    {
        SceneManager.LoadScene("menu");
    }
}
