/*
 * Holds three server memory figures, each kept as a string.
 */
namespace GarsaTec.Models
{
    public class ServerMemoryUsage
    {
        public string ServerUsed { get; set; }
        public string MemoryOptimizedObjects { get; set; }
        public string MemoryAvailable { get; set; }
    }
}
