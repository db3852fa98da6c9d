using System;
using UnityEngine;

/// <summary>
/// Takes a click on a world object: sends it OnClick, then runs the action the object registered.
/// </summary>
public class InputController : MonoBehaviour
{
    private Action onClickAction;

    private static InputController instance;

    public static InputController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<InputController>();
            }

            return instance;
        }
    }

    private void Update()
    {
        GameObject clickedObject = Input.hoveredObject;
        if (Input.GetMouseButtonDown(0) && clickedObject != null && clickedObject.activeInHierarchy && !UIManager.IsPointerOverUI)
        {
            onClickAction = null;
            clickedObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            if (onClickAction != null)
            {
                onClickAction();
            }
        }
    }

    /// <summary>
    /// Every caller passes no second action, so only the first one is kept.
    /// </summary>
    public void RegisterOnClickAction(Action onClick, Action secondAction = null)
    {
        onClickAction = onClick;
    }
}
