/*
 * Four shake phases with explicit values; Inactive is 3, not the zero default.
 */
namespace EZCameraShake {
    
    
    public enum CameraShakeState {
        
        FadingIn = 0,
        
        FadingOut = 1,
        
        Sustained = 2,
        
        Inactive = 3,
    }
}
