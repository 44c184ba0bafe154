// Stand-in for NGUI's widgets, a UI kit that can't be had here: nothing is drawn, they hold what the scripts set.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text;
}

public class UISprite : MonoBehaviour
{
    public float fillAmount;
}
