/*
 * Carries one update progress report to event handlers: a status, a step label, a done/total
 * counter pair, a percentage and an optional message.
 */
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update.Enumerations;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.Update
{
    public class UpdateProgressEventArgs : EventArgs
    {
        public UpdateStatus Status { get; }
        public string Step { get; }
        public long Done { get; }
        public long Total { get; }
        public int Percent { get; }
        public string? Message { get; }

        public UpdateProgressEventArgs(
            UpdateStatus status,
            string step,
            long done,
            long total,
            int percent,
            string? message = null)
        {
            Status = status;
            Step = step;
            Done = done;
            Total = total;
            // The percentage is clamped to 0..100, so 130 arrives as 100 and -5 as 0. Done and
            // Total are stored as given, with no check against each other.
            Percent = Math.Clamp(percent, 0, 100);
            Message = message;
        }
    }
}
