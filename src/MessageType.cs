public enum MessageType
{
    Regular,
    Negative,
    Positive
}
