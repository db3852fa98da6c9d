using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the prefabs the game instantiates and finds them by name or room type.
/// </summary>
public class PrefabManager : MonoBehaviour
{
    public Player playerPrefab;
    public Shopkeeper shopKeeperPrefab;
    public Item enterItemPrefab;
    public Item exitItemPrefab;
    public List<Item> itemPrefabs = new List<Item>();
    public List<Enemy> enemyPrefabs = new List<Enemy>();
    public List<Room> roomPrefabs = new List<Room>();

    public GameObject roomActionsPrefab;
    public GameObject roomBarPrefab;
    public GameObject statusPicPrefab;
    public GameObject uiRowPrefab;
    public GameObject statsPopupPrefab;
    public GameObject targetPopupPrefab;
    public GameObject battleItemPrefab;
    public GameObject visualsTextPrefab;
    public GameObject connectionPrefab;

    [SerializeField] private RoomConnection roomConnectionPrefab;

    private static PrefabManager instance;

    public static PrefabManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<PrefabManager>();
            }

            return instance;
        }
    }

    /// <summary>
    /// Finds a prefab by its object name among the player, shopkeeper, items, enemies, rooms and
    /// the room connection. Returns null when none has the name.
    /// </summary>
    public GameObject GetPrefab(string prefabName)
    {
        List<Component> prefabs = new List<Component> { playerPrefab, shopKeeperPrefab, enterItemPrefab, exitItemPrefab, roomConnectionPrefab };
        prefabs.AddRange(itemPrefabs);
        prefabs.AddRange(enemyPrefabs);
        prefabs.AddRange(roomPrefabs);

        foreach (Component prefab in prefabs)
        {
            if (prefab.name == prefabName)
            {
                return prefab.gameObject;
            }
        }
        return null;
    }

    public Room GetPrefab(RoomType roomType)
    {
        foreach (Room room in roomPrefabs)
        {
            if (room.Type == roomType)
            {
                return room;
            }
        }
        return null;
    }

    /// <summary>
    /// The enemies that can appear on the floor: those with a spawn weight above 0 there.
    /// </summary>
    public List<Enemy> GetEnemyPrefabs(int levelNumber)
    {
        return enemyPrefabs.FindAll(enemy => enemy.levelProbabilityModifiers.GetProperty(levelNumber) > 0);
    }
}
