/*
 * Marks a grid cell for canceling mining; clicking registers an InputController action that
 * toggles mining through UIManager, and Init places the marker under the level holder.
 */
using UnityEngine;

public class UICancelMine : MonoBehaviour
{
    void OnClick()
    {
        InputController.Instance.RegisterOnClickAction( () => { UIManager.Instance.ToggleMining(); }, null);
    }

    public void Init(Cell location)
    {
        transform.SetParent(GameManager.Instance.levelGenerator.levelHolder.transform);
        // Cell (2, 3) lands at (2 * ROOM_STEP_X, 3 * ROOM_STEP_Y) relative to the level holder.
        transform.localPosition = new Vector3(location.x * LevelGenerator.ROOM_STEP_X, location.y * LevelGenerator.ROOM_STEP_Y);
    }
}
