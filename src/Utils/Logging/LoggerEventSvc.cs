namespace IXVEVO.Vision.Utils.Logging
{
    /// <summary>
    /// The arguments of a logger event: the LogItem it is about
    /// </summary>
    public class LoggerEventArgs
    {
        /// <summary>
        /// Makes the arguments for a LogItem
        /// </summary>
        /// <param name="inComing">the item the event is about</param>
        public LoggerEventArgs(LogItem inComing)
        {
            ResultItem = inComing;
        }

        /// <summary>
        /// The item the event is about
        /// </summary>
        public LogItem ResultItem { get; set; }
    }

    /// <summary>
    /// Handles a logger event
    /// </summary>
    public delegate void LoggerEventHandler(object sender, LoggerEventArgs e);

    /// <summary>
    /// Sends the logger events to whoever listens
    /// </summary>
    public class LoggerEventSvc
    {
        /// <summary>
        /// A result came in
        /// </summary>
        public event LoggerEventHandler Result;
        /// <summary>
        /// A notification came in
        /// </summary>
        public event LoggerEventHandler Notify;
        /// <summary>
        /// An error came in
        /// </summary>
        public event LoggerEventHandler Error;
        /// <summary>
        /// A warning came in
        /// </summary>
        public event LoggerEventHandler Warning;
        /// <summary>
        /// The percentage complete changed
        /// </summary>
        public event LoggerEventHandler PercentageUpdate;

        /// <summary>
        /// Raises Result
        /// </summary>
        public void OnResult(LoggerEventArgs e)
        {
            if (Result != null)
            {
                Result(this, e);
            }
        }

        /// <summary>
        /// Raises Notify
        /// </summary>
        public void OnNotify(LoggerEventArgs e)
        {
            if (Notify != null)
            {
                Notify(this, e);
            }
        }

        /// <summary>
        /// Raises Error
        /// </summary>
        public void OnError(LoggerEventArgs e)
        {
            if (Error != null)
            {
                Error(this, e);
            }
        }

        /// <summary>
        /// Raises Warning
        /// </summary>
        public void OnWarning(LoggerEventArgs e)
        {
            if (Warning != null)
            {
                Warning(this, e);
            }
        }

        /// <summary>
        /// Raises PercentageUpdate
        /// </summary>
        public void OnPercentageUpdate(LoggerEventArgs e)
        {
            if (PercentageUpdate != null)
            {
                PercentageUpdate(this, e);
            }
        }
    }
}
