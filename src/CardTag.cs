using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A label on the large card view: a text on a coloured image.
/// </summary>
public class CardTag : MonoBehaviour
{
    public Text tagText;
    public Image tagImage;
}
