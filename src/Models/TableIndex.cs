/*
 * Holds an index's scan counts and its rows returned and touched, each with a string form that has
 * group separators and no decimals.
 */
namespace GarsaTec.Models
{
    /// <summary>
    /// POCO Class for Table Index
    /// </summary>
    public class TableIndex
    {
        public string Index { get; set; }    
        public int ScansStarted { get; set; }
        public string ScansStartedString
        {
            // For example, 1048576 scans give 1,048,576 in en-US; other cultures may use other
            // separators.
            get { return string.Format("{0:n0}", ScansStarted); }
        }
        public int ScansRetries { get; set; }
        public string ScansRetriesString
        {
            get { return string.Format("{0:n0}", ScansRetries); }
        }
        public int RowsReturned { get; set; }
        public string RowsReturnedString
        {
            get { return string.Format("{0:n0}", RowsReturned); }
        }
        public int RowsTouched { get; set; }
        public string RowsTouchedString
        {
            get { return string.Format("{0:n0}", RowsTouched); }
        }     
    }
}
