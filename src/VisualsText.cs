/*
 * Shows a green or red floating text that rises and fades over FADING_TIME seconds through an
 * iTween 0-to-1 value tween, then destroys itself; layer stacks texts apart.
 */
using UnityEngine;

public class VisualsText : MonoBehaviour
{
    [SerializeField]
    TextMesh text;

    const float FADING_TIME = 2.5f;
    const float VERTICAL_OFFSET = 6f;
    const float MOVING_SPEED = 4f;
    const float LAYER_OFFSET = 10;

    int layer;

    void Awake()
    {
        // Sorting order 200 draws it above sprites with lower orders.
        GetComponent<MeshRenderer>().sortingOrder = 200;
    }

    public void Init(string message, bool isPositive, int layer)
    {
        this.layer = layer;
        text.text = message;
        text.color = isPositive ? Color.green : Color.red;
        transform.localPosition = new Vector3(0, layer * LAYER_OFFSET + VERTICAL_OFFSET);
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", 0,
            "to", 1,
            "time", FADING_TIME,
            "easeType", iTween.EaseType.linear,
            "onupdate", "OnUpdate",
            "onupdatetarget", gameObject,
            "oncomplete", "OnFinish",
            "oncompletetarget", gameObject
        ));
    }

    void OnUpdate(float value)
    {
        // Alpha is sin((1-v)·π/2): 1 at start, about 0.71 halfway, and 0 at the end.
        text.color = new Color(text.color.r, text.color.g, text.color.b, Mathf.Sin((1 - value) * Mathf.PI / 2));
        // For layer 2, y starts at 2*10+6 = 26 and ends at 26 + 2.5*4 = 36.
        transform.localPosition = new Vector3(0, layer * LAYER_OFFSET + VERTICAL_OFFSET + value * FADING_TIME * MOVING_SPEED);
    }

    void OnFinish()
    {
        Destroy(gameObject);
    }
}
