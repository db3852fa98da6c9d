/*
 * Sizes and colors a straight UI line segment: Init centers it and uses the fixed width for
 * whichever axis the orientation leaves free.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILine : MonoBehaviour
{
    [SerializeField]
    private RectTransform rectTransform;
    [SerializeField]
    private Image imageRenderer;
    [SerializeField]
    private int width;

    public void Init(Vector2 center, float length, bool isVertical)
    {
        rectTransform.position = center;
        if(isVertical)
        {
            rectTransform.sizeDelta = new Vector2(width, length);
        } else
        {
            rectTransform.sizeDelta = new Vector2(length, width);
        }
    }

    public void Learn(Color color)
    {
        imageRenderer.color = color;
    }

    public void Select()
    {
        // Dividing by 255 maps these byte-style values to Unity's 0–1 range, giving an opaque gray
        // of about 0.65 per channel.
        imageRenderer.color = new Color(165,165,165,255)/255;
    }

    public void Deselect(Color color)
    {
        imageRenderer.color = color;
    }
}
