using System;
using System.Collections.Generic;

/// <summary>
/// Saved state of the UI: the lines of the level and battle consoles.
/// </summary>
[Serializable]
public class UIData : IData
{
    public string prefabName { get; set; }

    public List<ConsoleMessage> levelConsole = new List<ConsoleMessage>();
    public List<ConsoleMessage> battleConsole = new List<ConsoleMessage>();
}
