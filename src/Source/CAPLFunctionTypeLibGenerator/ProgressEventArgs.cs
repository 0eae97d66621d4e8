/*
 * Progress event data with a percentage and an optional message; derived from CancelEventArgs, so
 * a handler can set Cancel.
 */
namespace Vector.CANalyzer.TypeLibGenerator
{
    using System.ComponentModel;

    public sealed class ProgressEventArgs : CancelEventArgs
    {
        public ProgressEventArgs(int progressPercent)
        {
            Progress = progressPercent;
        }

        public int Progress { get; set; }

        public string Message { get; set; }
    }
}
