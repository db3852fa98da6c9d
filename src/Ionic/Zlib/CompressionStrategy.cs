/*
 * Three deflate strategies; Default is zero, so an unset field reads as Default.
 */
namespace Ionic.Zlib {
    
    
    public enum CompressionStrategy {
        
        Default = 0,
        
        Filtered = 1,
        
        HuffmanOnly = 2,
    }
}
