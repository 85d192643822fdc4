/*
 * Holds a table's name and the allocated and used space for its data and indexes, each number
 * paired with a read-only string form.
 */
namespace GarsaTec.Models
{
    /// <summary>
    /// Poco Class to represent Table Information
    /// </summary>
    public class Table
    {
        public string Name { get; set; }

        public double TableAllocated { get; set; }
        /// <summary>
        /// The {0:n} format adds group separators and two decimals, for example 1234.5 gives
        /// 1,234.50 in en-US.
        /// </summary>
        public string TableAllocatedString {get { return string.Format("{0:n}", TableAllocated); }} 
        public double TableUsed { get; set; }
        public string TableUsedString { get { return string.Format("{0:n}", TableUsed); } }    
        public double IndexAllocated { get; set; }
        public string IndexAllocatedString { get { return string.Format("{0:n}", IndexAllocated); } }    
        public double IndexUsed { get; set; }
        public string IndexUsedString { get { return string.Format("{0:n}", IndexUsed); } }    
    }
}
