/*
 * Internal deflate modes Store, Fast and Slow, explicitly numbered 0 to 2.
 */
namespace Ionic.Zlib {
    
    
    internal enum DeflateFlavor {
        
        Store = 0,
        
        Fast = 1,
        
        Slow = 2,
    }
}
