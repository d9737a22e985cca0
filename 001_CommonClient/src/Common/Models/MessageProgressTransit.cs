using System;

namespace Common.Models
{
    public enum ProcessDescription
    {
        ProcessGeneral
    }

    public class StatusChangedEventArgs : EventArgs
    {
        public ProcessDescription Process { get; private set; }
        public string Status { get; private set; }

        public StatusChangedEventArgs(ProcessDescription process, string status)
        {
            Process = process;
            Status = status;
        }
    }

    /// <summary>Carries the status texts of a running process to whoever shows them.</summary>
    public class MessageProgressTransit
    {
        public event EventHandler<StatusChangedEventArgs> StatusChanged;

        public void RaiseStatusChanged(StatusChangedEventArgs args)
        {
            StatusChanged?.Invoke(this, args);
        }
    }
}
