/*
 * Three request transport choices numbered 0 to 2; UnityWww is the default.
 */
namespace PlayFab {
    
    
    public enum WebRequestType {
        
        UnityWww = 0,
        
        HttpWebRequest = 1,
        
        CustomHttp = 2,
    }
}
