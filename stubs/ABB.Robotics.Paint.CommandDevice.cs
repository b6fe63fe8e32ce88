// Plain stand-in for ABB's link to the robot controller (ABB.Robotics.Paint.CommandDevice), which is not to
// be had. The controller is a host: the text file named by the environment variable TPU_CONTROLLER stands
// for it, line 1 its clock, line 2 its startup mode's name. No variable or no file: no answer.
namespace ABB.Robotics.Paint.CommandDevice
{
    #region Using Directives

    using System;
    using System.IO;
    using System.Threading;

    #endregion

    public enum StartupMode
    {
        Unknown,
        Coldstart,
        Restart,
        Unpack,
        Boot,
        Normal
    }

    public class CommandDevice : IDisposable
    {
        private const int _linkDelay = 100;

        public delegate void Handler<T>(T value);

        public event Handler<bool> ConnectionChanged;

        public string Time { get; private set; }

        public StartupMode StartupMode { get; private set; }

        public void Connect()
        {
            var path = Environment.GetEnvironmentVariable("TPU_CONTROLLER");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return;
            }

            var lines = File.ReadAllLines(path);
            this.Time = lines[0];
            this.StartupMode = (StartupMode)Enum.Parse(typeof(StartupMode), lines[1]);

            Thread.Sleep(_linkDelay);
            if (this.ConnectionChanged != null)
            {
                this.ConnectionChanged(true);
            }
        }

        public void Dispose()
        {
        }
    }
}
