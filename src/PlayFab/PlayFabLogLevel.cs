/*
 * Bit flags for log levels that can be combined; All is 15, the OR of Debug, Info, Warning and
 * Error (1|2|4|8).
 */
namespace PlayFab {
    
    
    [System.FlagsAttribute()]
    public enum PlayFabLogLevel {
        
        None = 0,
        
        Debug = 1,
        
        Info = 2,
        
        Warning = 4,
        
        Error = 8,
        
        All = 15,
    }
}
