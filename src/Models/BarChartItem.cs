namespace GarsaTec.Models
{
    /// <summary>
    /// Poco Class to represent one category of a stacked bar chart. Each series reads its own
    /// value field by name.
    /// </summary>
    public class BarChartItem
    {
        public string Label { get; set; }
        public double SystemTables { get; set; }
        public double Tables { get; set; }
        public double Indexes { get; set; }
        public double Server { get; set; }
        public double MemoryOptimizedObjects { get; set; }
        public double MemoryAvail { get; set; }
    }
}
