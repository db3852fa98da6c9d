/*
 * Chooses compressing or decompressing; Compress is zero, so an unset field reads as Compress.
 */
namespace Ionic.Zlib {
    
    
    public enum CompressionMode {
        
        Compress = 0,
        
        Decompress = 1,
    }
}
