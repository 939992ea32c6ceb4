namespace DORBENO.Server.Configuration
{
    /// <summary>
    /// Settings for one processing agent. Left unset, it waits 10 seconds between packets, takes up
    /// to 100 records per request and keeps checking expired work items.
    /// </summary>
    public class ProcessAgent
    {
        /// <summary>
        /// Gets or sets the name of the host to identify a machine.
        /// </summary>
        /// <value>
        /// The name of the host.
        /// </value>
        public string HostName { get; set; } = string.Empty;

        /// <summary>
        ///  Gets or sets the wait interval seconds between new packets to process.
        /// </summary>
        /// <value>
        ///  The wait interval seconds.
        /// </value>
        public int WaitIntervalSeconds { get; set; } = 10;

        /// <summary>
        ///  Gets or sets the number of records to process per request.
        /// </summary>
        /// <value>
        ///  The process limit.
        /// </value>
        public int ProcessLimit { get; set; } = 100;

        /// <summary>
        /// Gets or sets a value indicating whether [expire existing work items]. true to keep checking for existing work items after active list of work items for a process complete.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [expire work items]; otherwise, <c>false</c>.
        /// </value>
        public bool RunExpired { get; set; } = true;
    }
}
