/*
 * Seven two-letter continent codes, alphabetically ordered and explicitly valued 0 to 6.
 */
namespace PlayFab.ClientModels {
    
    
    public enum ContinentCode {
        
        AF = 0,
        
        AN = 1,
        
        AS = 2,
        
        EU = 3,
        
        NA = 4,
        
        OC = 5,
        
        SA = 6,
    }
}
