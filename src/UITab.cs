/*
 * Links a toggle to a content object: the listener added in Awake shows the content while the
 * toggle is on.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class UITab : MonoBehaviour
{
    Toggle toggle;
    [SerializeField] GameObject content;

    private void Awake()
    {
        toggle = GetComponent<Toggle>();
        toggle.onValueChanged.AddListener(OnValueChanged);
    }

    public void OnValueChanged(bool value)
    {
        content.SetActive(value);
    }
}
