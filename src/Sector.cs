using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One sector of the roulette wheel: a radial fill of its angle turned to its start angle, with
/// the room's picture and the change of its chance as a caption.
/// </summary>
public class Sector : MonoBehaviour
{
    [SerializeField] private Image sectorImage;
    [SerializeField] private GameObject caption;
    [SerializeField] private Image captionImage;
    [SerializeField] private Text captionText;
    [SerializeField] private GameObject highlight;

    public void Init(float angle, float startAngle, Color color, Sprite image, float probabilityDifference)
    {
        // Sectors follow each other clockwise from the top, the order in which a roll counts them.
        transform.localRotation = Quaternion.Euler(0f, 0f, -startAngle);
        sectorImage.fillAmount = angle / 360f;
        sectorImage.color = color;

        caption.transform.localRotation = Quaternion.Euler(0f, 0f, -angle / 2f);
        captionImage.sprite = image;
        captionText.text = probabilityDifference == 0 ? string.Empty : probabilityDifference.ToString("+0.#;-0.#") + "%";
        caption.SetActive(true);

        gameObject.SetActive(true);
    }

    public void Clear()
    {
        gameObject.SetActive(false);
    }

    public void HideCaption()
    {
        caption.SetActive(false);
    }

    public void ToggleHighlight(bool isOn)
    {
        highlight.SetActive(isOn);
    }
}
