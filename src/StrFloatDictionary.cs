using System;
using System.Collections.Generic;

/// <summary>
/// String to float pairs kept as a list, so they can be saved or edited in the inspector.
/// </summary>
[Serializable]
public class StrFloatDictionary
{
    public List<StrFloat> values = new List<StrFloat>();

    public void AddToKey(string key, float value){
        foreach (StrFloat pair in values){
            if (pair.key == key){
                pair.value += value;
                return;
            }
        }

        values.Add(new StrFloat(key, value));
    }
}
