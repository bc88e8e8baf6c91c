using System;
using System.Diagnostics;

namespace IXVEVO.Vision.Utils.Logging
{
    /// <summary>
    /// Writes a component's log and sends its events
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Gets or sets the event sender that the logger raises its events on
        /// </summary>
        LoggerEventSvc EventSender { get; set; }

        /// <summary>
        /// Logs a level 2 debug message
        /// </summary>
        LogItem Dbg2(int code, string message, double percentComplete = 0);

        /// <summary>
        /// Logs a level 3 debug message
        /// </summary>
        LogItem Dbg3(int code, string message, double percentComplete = 0);

        /// <summary>
        /// Logs a normal message
        /// </summary>
        LogItem Normal(int code, string message, double percentComplete);

        /// <summary>
        /// Logs a message and raises the Notify event with it
        /// </summary>
        LogItem Notify(int code, string message, double percentComplete);

        /// <summary>
        /// Sets the percentage complete to offset + count * range / total and raises the PercentageUpdate event
        /// </summary>
        LogItem SetUpdatePercentage(double count, double total, double range, double offset);
    }

    /// <summary>
    /// Logs to System.Diagnostics.Trace, one line an item
    /// </summary>
    public class LoggerEngine : ILogger
    {
        private string component;
        private int codeOffset;

        /// <summary>
        /// Makes a logger for a component
        /// </summary>
        /// <param name="inComingComponent">the name of the component that logs</param>
        /// <param name="inComingCodeOffset">added to every code that the component logs</param>
        public LoggerEngine(string inComingComponent, int inComingCodeOffset)
        {
            component = inComingComponent;
            codeOffset = inComingCodeOffset;
            EventSender = new LoggerEventSvc();
        }

        /// <summary>
        /// Gets or sets the event sender that the logger raises its events on
        /// </summary>
        public LoggerEventSvc EventSender { get; set; }

        /// <summary>
        /// Logs a level 2 debug message
        /// </summary>
        public LogItem Dbg2(int code, string message, double percentComplete = 0)
        {
            return WriteItem(LogSeverity.Dbg2, code, message, percentComplete);
        }

        /// <summary>
        /// Logs a level 3 debug message
        /// </summary>
        public LogItem Dbg3(int code, string message, double percentComplete = 0)
        {
            return WriteItem(LogSeverity.Dbg3, code, message, percentComplete);
        }

        /// <summary>
        /// Logs a normal message
        /// </summary>
        public LogItem Normal(int code, string message, double percentComplete)
        {
            return WriteItem(LogSeverity.Normal, code, message, percentComplete);
        }

        /// <summary>
        /// Logs a message and raises the Notify event with it
        /// </summary>
        public LogItem Notify(int code, string message, double percentComplete)
        {
            LogItem returnValue = WriteItem(LogSeverity.Notify, code, message, percentComplete);
            EventSender.OnNotify(new LoggerEventArgs(returnValue));
            return returnValue;
        }

        /// <summary>
        /// Sets the percentage complete to offset + count * range / total and raises the PercentageUpdate event
        /// </summary>
        public LogItem SetUpdatePercentage(double count, double total, double range, double offset)
        {
            double tmpPercent = offset + count * range / total;
            LogItem returnValue = WriteItem(LogSeverity.Normal, 0, string.Format("Percent complete: {0}", tmpPercent), tmpPercent);
            EventSender.OnPercentageUpdate(new LoggerEventArgs(returnValue));
            return returnValue;
        }

        private LogItem WriteItem(LogSeverity severity, int code, string message, double percentComplete)
        {
            LogItem returnValue = new LogItem();
            returnValue.TimeStamp = DateTime.Now.ToString();
            returnValue.Severity = severity;
            returnValue.Component = component;
            returnValue.LogMessage = message;
            returnValue.ReturnCode = Convert.ToString(codeOffset + code);
            returnValue.PercentComplete = percentComplete;
            Trace.WriteLine(string.Format("{0} {1} {2} {3}: {4}", returnValue.TimeStamp, severity, component, returnValue.ReturnCode, message));
            return returnValue;
        }
    }
}
