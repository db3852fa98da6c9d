using System;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Builds the scene and hands standard input and output to the console front.
    /// </summary>
    static void Main(string[] args)
    {
        GameStart.Build();
        ConsoleFront.Run(Console.In, Console.Out);
    }
}
