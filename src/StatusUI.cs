/*
 * Fills a status icon from a CharacterStatus: sprite and tint from its info, and the remaining
 * duration as text, left empty for permanent statuses.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatusUI : MonoBehaviour
{
    [SerializeField]
    private Text durationText;
    [SerializeField]
    private Image statusImage;

    public void Init(CharacterStatus status)
    {
        statusImage.sprite = status.info.pic;
        statusImage.color = status.info.picColor;
        durationText.text = status.info.isPermanent ? string.Empty : status.CurrentDuration.ToString();
    }
}
