using UnityEngine;

/// <summary>
/// Arrow of the shop tutorial; the scene animates it, no script calls into it.
/// </summary>
public class TutArrowScript : MonoBehaviour
{
}
