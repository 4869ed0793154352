/*
 * Keeps the latest awakened instance in a static field and loads scenes by name through
 * SceneManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads scenes by name.
/// </summary>
public class LevelChangerScript : MonoBehaviour
{
    public static LevelChangerScript instance;

    void Awake()
    {
        instance = this;
    }

    public void LoadLevel(string name)
    {
        SceneManager.LoadScene(name);
    }
}
