/*
 * Marks a level cell for mining; clicking hands InputController an action that mines that cell and
 * turns mining mode off.
 */
using UnityEngine;
using EZCameraShake;

public class UIMineRoom : MonoBehaviour {

    Cell location;

    void OnClick()
    {
        InputController.Instance.RegisterOnClickAction(() => {
            GameManager.Instance.Mine(location);
            UIManager.Instance.ToggleMining(false);
        }, null);
    }

    public void Init(Cell location)
    {
        this.location = location;
        this.transform.SetParent(GameManager.Instance.levelGenerator.levelHolder.transform);
        // Grid coordinates scale by the room step sizes, so cell (2,3) sits at (2*ROOM_STEP_X,
        // 3*ROOM_STEP_Y) inside levelHolder.
        this.transform.localPosition = new Vector3(location.x * LevelGenerator.ROOM_STEP_X, location.y * LevelGenerator.ROOM_STEP_Y);
    }
}
