/*
 * Switch bound to a room connection by Init: each use plays its sound, toggles the used flag and
 * sprite, locks the connection when off and unlocks it when on, and also reveals vision around the
 * connection's source room. Use dereferences the connection, so Init must run first.
 */
using DarkTonic.MasterAudio;
using System.Xml.Serialization;
using UnityEngine;

public class LeverItem : ActiveItem
{
    [SerializeField] protected Sprite normalImage;

    private RoomConnection connection;

    public bool IsBinded => connection != null;

    protected override void Use() {
        SoundManager.PlayOneShot(audioSource, OnUseSound);

        isUsed = !isUsed;
        foreach (SpriteRenderer sr in spriteRenderers) {
            sr.sprite = isUsed ? usedImage : normalImage;
        }

        connection.IsLocked = !isUsed;

        if (isUsed) {
            connection.FromRoom.UnlockVisionAround();
        }
    }

    public void Init(RoomConnection connection, bool isLocked = true) {
        this.connection = connection;
        isUsed = !isLocked;
        foreach (SpriteRenderer sr in spriteRenderers) {
            sr.sprite = isLocked ? normalImage : usedImage;
        }
    }
}
