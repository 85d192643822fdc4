/*
 * Holds a hash index's bucket and chain statistics, plus an empty-bucket percentage and a
 * duplicate-key flag. The bucket counts and chain lengths each have a whole-number string form.
 */
namespace GarsaTec.Models
{
    /// <summary>
    /// Poco Class to represent Table Hash Index Information
    /// </summary>
    public class TableHashIndex
    {
        public string Index { get; set; }
        public int TotalBucketSize { get; set; }
        public string TotalBucketSizeString
        {
            // {0:n0} adds group separators and no decimals, for example 12345 gives 12,345 in
            // en-US.
            get { return string.Format("{0:n0}", TotalBucketSize); }
        }
        public int EmptyBucketSize { get; set; }
        public string EmptyBucketSizeString
        {
            get { return string.Format("{0:n0}", EmptyBucketSize); }
        }
        public int EmptyBucketPercent { get; set; }
        public int AverageChainLength { get; set; }
        public string AverageChainLengthString
        {
            get { return string.Format("{0:n0}", AverageChainLength);}
        }
        public int MaximumChainLength { get; set; }    
        public string MaximumChainLengthString
        {
            get { return string.Format("{0:n0}", MaximumChainLength); }
        }
        public bool IsDuplicateIndexKey { get; set; }        
    }
}
