namespace GarsaTec.Models
{
    /// <summary>
    /// Poco Class to represent Table Hash Index Information
    /// </summary>
    public class TableHashIndex
    {
        public string Index { get; set; }
        public int TotalBucketSize { get; set; }
        /// <summary>
        /// The "n0" format adds group separators and no decimals, so 1234567 shows as 1,234,567 in
        /// en-US.
        /// </summary>
        public string TotalBucketSizeString
        {
            get { return string.Format("{0:n0}", TotalBucketSize); }
        }
        public int EmptyBucketSize { get; set; }
        public string EmptyBucketSizeString
        {
            get { return string.Format("{0:n0}", EmptyBucketSize); }
        }
        /// <summary>
        /// EmptyBucketPercent has no formatted twin and is shown as the raw int.
        /// </summary>
        public int EmptyBucketPercent { get; set; }
        public int AverageChange { get; set; }
        public string AverageChangeString
        {
            get { return string.Format("{0:n0}", AverageChange);}
        }
        public int MaximumChange { get; set; }    
        public string MaximumChangeString
        {
            get { return string.Format("{0:n0}", MaximumChange); }
        }
        public bool IsDuplicateIndexKey { get; set; }        
    }
}
