/*
 * Serializable pair of a string key and a float value.
 */
using System;

[Serializable]
public class StrFloat
{
    public string key;
    public float value;

    public StrFloat(string key, float value){
        this.key = key;
        this.value = value;
    }
}
