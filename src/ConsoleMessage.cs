using System;
using SmartLocalization;

/// <summary>
/// One console line: a language key with its format arguments, coloured by its type.
/// </summary>
[Serializable]
public class ConsoleMessage
{
    public string languageKey;
    public string[] args;
    public MessageType type;

    public ConsoleMessage(string languageKey, string[] args = null, MessageType type = MessageType.Regular)
    {
        this.languageKey = languageKey;
        this.args = args;
        this.type = type;
    }

    /// <summary>
    /// The line in the current language.
    /// </summary>
    public string Text
    {
        get
        {
            string text = LanguageManager.Instance.GetTextValue(languageKey);
            return args == null ? text : string.Format(text, args);
        }
    }
}
