using System;

namespace IXVEVO.Vision.Utils.Logging
{
    /// <summary>
    /// How important a LogItem is
    /// </summary>
    public enum LogSeverity
    {
        Error = 0,
        Notify = 1,
        Normal = 2,
        Diag = 3,
        Dbg2 = 4,
        Dbg3 = 5
    }

    /// <summary>
    /// One log entry or result: what happened, where, with which return code, and any data that comes with it
    /// </summary>
    public class LogItem
    {
        /// <summary>
        /// When the item was made
        /// </summary>
        public string TimeStamp { get; set; }
        /// <summary>
        /// How important the item is
        /// </summary>
        public LogSeverity Severity { get; set; }
        /// <summary>
        /// The component that made the item
        /// </summary>
        public string Component { get; set; }
        /// <summary>
        /// The text of the item
        /// </summary>
        public string LogMessage { get; set; }
        /// <summary>
        /// The return code, the component's code offset plus the code
        /// </summary>
        public string ReturnCode { get; set; }
        /// <summary>
        /// How far the running work has come, in percent
        /// </summary>
        public double PercentComplete { get; set; }
        /// <summary>
        /// The data that comes with the item
        /// </summary>
        public object Data { get; set; }
        /// <summary>
        /// The type of the data
        /// </summary>
        public Type DataType { get; set; }
    }
}
