/*
 * Static helpers for grid directions, room randomization, a median, object pooling, PlayerPrefs
 * access, localized text and string truncation. The direction helpers convert between Direction,
 * Cell offsets and Vector2 unit steps, with Up as +y and Right as +x, and each falls back to a
 * fixed result for a value outside the four cases. The pooling methods reuse existing items,
 * create only the shortfall and deactivate the surplus, so a pool's list never shrinks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using System;

public static class Utility
{
    /// <summary>
    /// Picks the dominant axis; a tie goes to y. A positive x maps to Right and a positive y to
    /// Up, e.g. (3, -1) gives Right and (1, 1) gives Up.
    /// </summary>
    public static Direction ToDirection(this Cell target){
        if (Mathf.Abs(target.x) > Mathf.Abs(target.y)){
            if (target.x > 0)
                return Direction.Right;
            else
                return Direction.Left;
        } else {
            if (target.y > 0)
                return Direction.Up;
            else
                return Direction.Down;
        }
    }

    public static Vector2 DirectionToVector(Direction direction){
        switch (direction){
            case Direction.Down:
                return new Vector2(0, -1);
            case Direction.Up:
                return new Vector2(0, 1);
            case Direction.Left:
                return new Vector2(-1, 0);
            case Direction.Right:
                return new Vector2(1, 0);
        }

        return new Vector2();
    }

    public static Cell DirectionToCell(this Direction direction){
        switch (direction){
            case Direction.Down:
                return new Cell(0, -1);
            case Direction.Up:
                return new Cell(0, 1);
            case Direction.Left:
                return new Cell(-1, 0);
            case Direction.Right:
                return new Cell(1, 0);
        }

        return new Cell(0, 0);
    }

    public static bool IsDirectionVertical(Direction direction){
        switch (direction){
            case Direction.Down:
            case Direction.Up:
                return true;
            case Direction.Left:
            case Direction.Right:
                return false;
        }

        return false;
    }

    public static Direction InvertDirection(Direction direction){
        switch (direction){
            case Direction.Down:
                return Direction.Up;
            case Direction.Up:
                return Direction.Down;
            case Direction.Left:
                return Direction.Right;
            case Direction.Right:
                return Direction.Left;
        }

        // An unmatched value falls back to Left.
        return Direction.Left;
    }

    public static RoomType RandomRoom(List<RoomType> exceptionRooms = null){
        List<RoomType> array = new List<RoomType>();

        // Unknown is added to a copy, so the caller's list stays as it is. If every value is
        // excluded, indexing an empty list throws.
        exceptionRooms = exceptionRooms == null ? new List<RoomType>() : new List<RoomType>(exceptionRooms);
        exceptionRooms.Add(RoomType.Unknown);

        // Every remaining enum value has the same chance.
        foreach (RoomType roomType in Enum.GetValues(typeof(RoomType))){
            if (!exceptionRooms.Contains(roomType))
                array.Add(roomType);
        }

        return array[UnityEngine.Random.Range(0, array.Count)];
    }

    /// <summary>
    /// Weights are cast to int before use, and excluded rooms count toward neither the total nor
    /// the walk below.
    /// </summary>
    public static RoomType RandomRoom(List<RoomProbability> roomProbabilities, List<RoomType> exceptionRooms = null){
        int summ = 0;
        foreach (var roomProb in roomProbabilities){
            if (exceptionRooms == null || !exceptionRooms.Contains(roomProb.roomType))
                summ += (int)roomProb.probability;
        }

        // Example: rooms A weighted 30 and B weighted 70 give summ 100; rand 45 is not below 30,
        // drops to 15, then falls under 70 and picks B.
        int rand = UnityEngine.Random.Range(0, summ);
        foreach (var roomProb in roomProbabilities){
            if (exceptionRooms == null || !exceptionRooms.Contains(roomProb.roomType)){
                if (rand < (int)roomProb.probability){
                    return roomProb.roomType;
                } else {
                    rand -= (int)roomProb.probability;
                }
            }
        }

        // Reached when the total is zero, since Random.Range(0, 0) returns 0 and no weight lies
        // above it.
        return RoomType.Unknown;
    }

    /// <summary>
    /// Sorts a copy, leaving the caller's list unchanged; an even count averages the two middle
    /// values with integer division, so {1, 2, 3, 4} gives (3 + 2) / 2 = 2. An empty list throws
    /// when indexed.
    /// </summary>
    public static int MedianValue(List<int> values){
        List<int> val = new List<int>(values);
        val.Sort();
        int count = val.Count;
        if (count % 2 == 0)
            return (val[count / 2] + val[count / 2 - 1]) / 2;
        else
            return val[count / 2];
        
    }

    /// <summary>
    /// Sizes the visible pool to newLength: all items are reactivated, prefab copies fill any
    /// shortfall, and items from index newLength on are hidden. With 5 items and newLength 3, items
    /// 3 and 4 are deactivated; with newLength 7, two copies are added.
    /// </summary>
    public static void NormalizeItemsPool<T>(ref List<T> pool, GameObject prefab, Transform parent, int newLength) where T : MonoBehaviour {
        foreach (var item in pool)
            item.gameObject.SetActive(true);

        int count = pool.Count;
        for (int i = 0; i < newLength - count; i++){
            // The prefab must carry a T, or item is null and the next line throws.
            T item = GameObject.Instantiate(prefab).GetComponent<T>();
            // Passing false keeps the item's local position, rotation and scale under the new
            // parent.
            item.transform.SetParent(parent, false);
            pool.Add(item);
        }
        
        count = pool.Count;
        for (int i = 0; i < count - newLength; i++){
            pool[i + newLength].gameObject.SetActive(false);
        }
    }

    public static void NormalizeItemsPool<T>(ref List<T> pool, Transform parent, int newLength) where T : Component {
        foreach (var item in pool)
            item.gameObject.SetActive(true);

        int count = pool.Count;
        for (int i = 0; i < newLength - count; i++){
            // New items are bare objects holding only a SpriteRenderer, so T must be a component
            // such an object has.
            GameObject gameObj = new GameObject();
            gameObj.AddComponent<SpriteRenderer>();
            T item = gameObj.GetComponent<T>();
            item.transform.SetParent(parent, false);
            pool.Add(item);
        }
        
        count = pool.Count;
        for (int i = 0; i < count - newLength; i++){
            pool[i + newLength].gameObject.SetActive(false);
        }
    }

    public static int GetIntPlayerPrefs(string key){
        if (!PlayerPrefs.HasKey(key))
            return 0;

        return PlayerPrefs.GetInt(key);
    }

    public static void SetIntPlayerPrefs(string key, int value){
        PlayerPrefs.SetInt(key, value);
    }

    /// <summary>
    /// A missing key yields defaultValue; a stored value reads true only when above zero.
    /// </summary>
    public static bool GetBoolPlayerPrefs(string key, bool defaultValue = false){
        if (!PlayerPrefs.HasKey(key))
            return defaultValue ? true : false;

        return PlayerPrefs.GetInt(key) > 0 ? true : false;
    }

    public static void SetBoolPlayerPrefs(string key, bool value){
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }
    
    public static void SetText(this Text textField, string key){
        textField.text = LanguageManager.Instance.GetTextValue(key);
    }

    /// <summary>
    /// Null or empty input is returned as is; a negative maxLength makes Substring throw.
    /// </summary>
    public static string Truncate(this string value, int maxLength)
    {
        if (string.IsNullOrEmpty(value)) return value;
        return value.Length <= maxLength ? value : value.Substring(0, maxLength); 
    }
}
