/*
 * Level exit: a next-level door ends the game with victory on the last level or opens the
 * end-level screen, and any other door returns to the previous level.
 */
using System.Xml.Serialization;
using UnityEngine;

public class DoorItem : ActiveItem
{
    [SerializeField]
    private bool nextLevelDoor;

    private void Start() {
        if (!nextLevelDoor) {
            // Calls ActiveItem.Use directly, so these doors start out used without leaving the
            // level.
            base.Use();
        }
    }

    protected override void Use() {
        base.Use();

        if (nextLevelDoor) {
            PrepareNextLevel();
        }
        else {
            GameManager.Instance.PreviousLevel();
        }
    }

    private void PrepareNextLevel() {
        if (GameManager.Instance.CurrentLevel.Number == GameManager.Instance.MaxLevel) {
            GameManager.Instance.Victory();
        }
        else {
            UIManager.Instance.SetScreen(ScreenType.EndLevel);
        }
    }
}
