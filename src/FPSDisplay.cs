/*
 * Shows frames per second from a frame time that moves 10% toward each new frame's time.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSDisplay : MonoBehaviour
{
    private float deltaTime = 0.0f;

    [SerializeField] private Text text = null;

    private void Update() {
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        text.text = ((int) (1f / deltaTime)).ToString();
    }
}
