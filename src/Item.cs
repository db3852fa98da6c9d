using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An object placed in a room slot. A plain Item is a decoration, or a light source when isLight is
/// set; the subclasses add the behaviour.
/// </summary>
public class Item : MonoBehaviour, ISerializable
{
    public ItemHolderType itemHolder;
    public bool onlyInSafeRoom;
    public bool noSpawnInStartRoom;
    public bool noSpawnInExitRoom;
    public bool isBlockingWall;
    public bool isBlockingDecoration;
    /// <summary>
    /// Items that may not spawn in the same room once this one has.
    /// </summary>
    public List<Item> excludedItems = new List<Item>();

    [SerializeField]
    private bool isLight;
    /// <summary>
    /// Per level, the spawn rule for each room type; a room type not listed spawns nothing.
    /// </summary>
    [SerializeField]
    private ItemProbabilityLevelProperties roomProbabilities;
    [SerializeField]
    protected SpriteRenderer[] spriteRenderers;
    [SerializeField]
    protected AudioSource audioSource;

    protected ItemData data = new ItemData();
    protected bool accessibleByPlayer;
    protected int spawnTurnNum;

    private void Awake() {
        spawnTurnNum = GameManager.Instance.TurnNumber;
    }

    public virtual IData GetState() {
        return data;
    }

    public virtual void SetState(IData _data) {
        data = (ItemData)_data;
        spawnTurnNum = data.spawnTurnNum;
    }

    public virtual void CreateSnapshot() {
        data.spawnTurnNum = spawnTurnNum;
    }

    public virtual bool IsActive => false;

    public virtual bool IsFood => false;

    public virtual bool IsLootable => false;

    public virtual bool IsTurnBased => false;

    public virtual bool IsLight => isLight;

    public virtual void OnLevelTurn() { }

    public virtual void PlayerEnter(Player player) {
        accessibleByPlayer = true;
    }

    public virtual void PlayerExit(Player player) {
        accessibleByPlayer = false;
    }

    public virtual void EnemyEnter(Enemy enemy) { }

    public ItemProbability RoomProbability(RoomType roomType, int levelNumber) {
        foreach (ItemProbability probability in roomProbabilities.GetProperty(levelNumber)) {
            if (probability.roomType == roomType) {
                return probability;
            }
        }
        return new ItemProbability(roomType);
    }

    public void ToggleGrayscale(bool isOn) {
        foreach (SpriteRenderer spriteRenderer in spriteRenderers) {
            spriteRenderer.material = isOn ? GameManager.Instance.grayscaleMaterial : GameManager.Instance.colorfulMaterial;
        }
    }
}
