/*
 * Tracks progress-bar state in memory through methods named after the Win32 progress-bar messages:
 * set the range and step first, then move with PBM_SETPOS or PBM_STEPIT, and each move reports
 * whether the whole-number percentage changed.
 */
using JaldeMex.Installer.WindowsApi;
using JaldeMex.Installer.WindowsApi.WindowsApi;

namespace JaldeMex.Installer.Engine.Component
{
    public class InstallerProgressBar
    {
        public int Progress { get; private set; }   // In percentage.
        public int Minimum { get; private set; }    // Minimum progress value.
        public int Maximum { get; private set; }    // Maximum progress value.
        public int Value { get; private set; }      // The current progress value.
        public int Step { get; private set; }       // The delta step to increment

        public bool PBM_STEPIT()
        {
            // Stepping goes through PBM_SETPOS, so a step that passes Maximum is clamped to it
            // like any other position.
            return PBM_SETPOS(Value + Step);
        }

        public void PBM_SETRANGE32(int minimum, int maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public bool PBM_SETPOS(int value)
        {
            var oldProgress = Progress;

            // Only the upper end is clamped; Minimum takes no part in the position or percentage.
            if (value > Maximum)
            {
                value = Maximum;
            }

            Value = value;

            if (Maximum != 0)
            {
                // Percentage is value*100 divided by Maximum, truncated: with Maximum 200 and
                // value 50 it is 5000 / 200 = 25.
                Progress = (int)((uint)(value * 100) / Maximum);
            }
            else
            {
                Progress = 0;
            }

            // True only when the whole percentage moved, so several small steps can return false
            // until they cross the next percent.
            return oldProgress != Progress;
        }

        public void PBM_SETSTEP(int step)
        {
            Step = step;
        }
    }
}
