using UnityEngine;

/// <summary>
/// Holds data only. It has no Awake, Start or Update to run.
/// </summary>
public class telecontrol : MonoBehaviour {

    // The form of the one who teleports: 0 normal, 1 saiyan.
    public int a;
}
