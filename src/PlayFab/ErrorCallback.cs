/*
 * A delegate type for handlers that take a PlayFabError and return nothing.
 */
using PlayFab;

namespace PlayFab {
    
    
    public delegate void ErrorCallback(PlayFabError error);
}
