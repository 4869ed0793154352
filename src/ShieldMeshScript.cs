/*
 * Fades a mesh's material alpha toward maxAlpha or toward zero, at a rate of maxAlpha per fadeTime
 * seconds. The renderer is hidden while alpha is zero.
 */
using UnityEngine;

/// <summary>
/// Fades the shield mesh around the car in or out over fadeTime seconds.
/// </summary>
public class ShieldMeshScript : MonoBehaviour
{
    public float fadeTime = 0.3f;
    public float maxAlpha = 1f;
    private float alpha;
    private bool shieldOn;
    private MeshRenderer mr;

    void Awake()
    {
        mr = GetComponent<MeshRenderer>();
    }

    void Update()
    {
        // The sign follows shieldOn. With fadeTime 0.3 and maxAlpha 1, a 0.1 s frame moves alpha
        // by a third, and Clamp stops it at either end.
        alpha = Mathf.Clamp(alpha + (shieldOn ? 1 : -1) * maxAlpha * Time.deltaTime / fadeTime, 0, maxAlpha);
        ShowAlpha();
    }

    public void EnableShield(bool enable)
    {
        shieldOn = enable;
    }

    public void InstantlyEnableShield(bool enable)
    {
        shieldOn = enable;
        alpha = enable ? maxAlpha : 0;
        ShowAlpha();
    }

    void ShowAlpha()
    {
        if (!mr) return;
        mr.enabled = alpha > 0;
        // Reading material gives this renderer its own copy in Unity, so the fade leaves other
        // objects that share the material untouched.
        Color c = mr.material.color;
        c.a = alpha;
        mr.material.color = c;
    }
}
