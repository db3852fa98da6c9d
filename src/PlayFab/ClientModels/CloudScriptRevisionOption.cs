/*
 * Three revision choices, Live, Latest or Specific, explicitly numbered 0 to 2.
 */
namespace PlayFab.ClientModels {
    
    
    public enum CloudScriptRevisionOption {
        
        Live = 0,
        
        Latest = 1,
        
        Specific = 2,
    }
}
