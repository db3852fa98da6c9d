/*
 * Copies the inspector-set sorting layer name and order onto this object's MeshRenderer once, on
 * Awake.
 */
using UnityEngine;

public class SortingLayerExposer : MonoBehaviour
{
    public int SortingOrder;
    public string SortingLayerName = "Default";

    private void Awake(){
        gameObject.GetComponent<MeshRenderer>().sortingLayerName = SortingLayerName;
        gameObject.GetComponent<MeshRenderer>().sortingOrder = SortingOrder;
    }
}
