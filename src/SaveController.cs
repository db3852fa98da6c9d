/*
 * Static class whose parameterless Save and Load methods have empty bodies.
 */
using UnityEngine;

public static class SaveController
{

    public static void Save()
    {

    }

    public static void Load()
    {
       
    }
}
