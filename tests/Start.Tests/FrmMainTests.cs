/*
 * Runs FrmMain as a live form inside the test process and checks what it shows, logs and does as
 * the controller file changes. The constructor points TPU_CONTROLLER at an absent temp file, sends
 * standard error into a synchronized writer and shows the form; each test then writes the file and
 * calls PumpUntil to run the message loop until labels, the log or disposal reach the expected
 * state. The environment variable and Console.Error are process-wide, so they are set before the
 * form exists and restored in Dispose.
 */
namespace Start.Tests
{
    #region Using Directives

    using System;
    using System.IO;
    using System.Reflection;
    using System.Threading;
    using System.Windows.Forms;

    using Xunit;

    #endregion

    // Each test runs the splash as Program does: FrmMain, its poll thread and its timer, with the controller
    // file named by TPU_CONTROLLER and the log read from standard error.
    public class FrmMainTests : IDisposable
    {
        /// <summary>
        /// Status text expected while no controller answers; it must also stay after a mode name
        /// that cannot be parsed.
        /// </summary>
        private const string _searching = "Searching for a robotcontroller system...";
        /// <summary>
        /// Line the hardware stub writes on Reset, so finding it in the captured log shows that the
        /// form reset the hardware.
        /// </summary>
        private const string _reset = "TPU hardware reset";

        /// <summary>
        /// GetTempFileName creates the file, and the constructor deletes it, so each test starts
        /// with no controller answering.
        /// </summary>
        private readonly string _controller = Path.GetTempFileName();
        private readonly StringWriter _log = new StringWriter();
        private readonly TextWriter _error = Console.Error;
        /// <summary>
        /// Wraps the writer because the form's poll thread can log while the test reads the log.
        /// </summary>
        private readonly TextWriter _syncLog;
        private readonly FrmMain _form;

        public FrmMainTests()
        {
            File.Delete(this._controller);
            // Both the variable and the error writer are set before FrmMain is built, so its first
            // poll and first log line already use them.
            Environment.SetEnvironmentVariable("TPU_CONTROLLER", this._controller);
            this._syncLog = TextWriter.Synchronized(this._log);
            Console.SetError(this._syncLog);
            this._form = new FrmMain();
            this._form.Show();
        }

        public void Dispose()
        {
            // The form's timer is not in a container, so closing the form leaves it ticking: stop it here.
            var timer = (System.Windows.Forms.Timer)typeof(FrmMain).GetField("timer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this._form);
            timer.Enabled = false;
            this._form.Dispose();
            // Restored only after disposal, so output written while the form closes still goes
            // into the captured log.
            Console.SetError(this._error);
            File.Delete(this._controller);
        }

        [Fact]
        public void SplashShowsThePictureAndAdvancesTheProgressBar()
        {
            var picture = (PictureBox)this._form.Controls["pbStatus"];
            var progress = (ProgressBar)this._form.Controls["progressController"];
            Assert.Equal(128, picture.Image.Width);
            Assert.Equal(128, picture.Image.Height);

            var value = progress.Value;
            // Uses the value at this point as the baseline, so the bar must advance three steps
            // within two seconds.
            Assert.True(this.PumpUntil(() => progress.Value >= value + 3, 2));
        }

        [Fact]
        public void SearchesWhileNoControllerAnswersAndLogsAnUnknownMode()
        {
            Assert.True(this.PumpUntil(() => this.Text("lblStatus") == _searching, 5));
            Assert.Equal("-", this.Text("lblTime"));

            // Sideways names no StartupMode, so Enum.Parse in the stub throws, and its message
            // contains the value; the test expects this text in the log while the search
            // continues.
            this.WriteController("10:11:12", "Sideways");
            Assert.True(this.PumpUntil(() => this.Log().Contains("Sideways"), 5));
            Assert.Equal(_searching, this.Text("lblStatus"));
            Assert.Equal("-", this.Text("lblTime"));
        }

        [Fact]
        public void ShowsTheControllersClockAndKeepsItsStartupMode()
        {
            this.WriteController("10:11:12", "Restart");
            // The first answer can take a few polls, so six seconds are allowed.
            Assert.True(this.PumpUntil(() => this.Text("lblTime") == "10:11:12", 6));
            Assert.True(this.PumpUntil(() => this.Text("lblStatus") == "Restart in progress...", 1));

            // Further polls must not put the searching text back while the controller answers.
            Assert.False(this.PumpUntil(() => this.Text("lblStatus") != "Restart in progress...", 1));
        }

        [Fact]
        public void HandsOverWhenTheControllerRunsNormally()
        {
            this.WriteController("10:11:12", "Normal");
            Assert.True(this.PumpUntil(() => this._form.IsDisposed, 6));
        }

        [Fact]
        public void WatchdogResetsTheHardwareWhenTheControllerFallsSilent()
        {
            this.WriteController("10:11:12", "Coldstart");
            Assert.True(this.PumpUntil(() => this.Text("lblTime") == "10:11:12", 6));
            // For three seconds the controller still answers, and no reset may be logged in that
            // time.
            Assert.False(this.PumpUntil(() => this.Log().Contains(_reset), 3));

            // Without the file the stub returns without answering, so only the silence can trigger
            // the reset expected within four seconds.
            File.Delete(this._controller);
            Assert.True(this.PumpUntil(() => this.Log().Contains(_reset), 4));
        }

        [Fact]
        public void ModeFallingBackToUnknownResetsTheHardwareAtOnce()
        {
            this.WriteController("10:11:12", "Coldstart");
            Assert.True(this.PumpUntil(() => this.Text("lblTime") == "10:11:12", 6));

            this.WriteController("10:11:13", "Unknown");
            // An Unknown answer must trigger the reset within one second, much sooner than the
            // silence case.
            Assert.True(this.PumpUntil(() => this.Log().Contains(_reset), 1));
        }

        private void WriteController(string time, string mode)
        {
            // Writes the new file under another name and then moves it into place, so a poll never
            // reads a half-written file; the delete is needed because File.Move fails when the
            // target exists.
            File.WriteAllLines(this._controller + ".new", new[] { time, mode });
            File.Delete(this._controller);
            File.Move(this._controller + ".new", this._controller);
        }

        private string Text(string name)
        {
            return this._form.Controls[name].Text;
        }

        private string Log()
        {
            // TextWriter.Synchronized locks each write on the wrapper itself, so locking on it
            // here keeps ToString from running during a write.
            lock (this._syncLog)
            {
                return this._log.ToString();
            }
        }

        private bool PumpUntil(Func<bool> condition, int seconds)
        {
            // Returns false on timeout, so one helper serves both asserts that something happens
            // and asserts that it does not.
            var until = DateTime.Now.AddSeconds(seconds);
            while (!condition() && (DateTime.Now < until))
            {
                // Runs the queued timer ticks and cross-thread calls on this thread; without it
                // the form would never update.
                Application.DoEvents();
                Thread.Sleep(10);
            }

            // Checked once more so that a condition met just at the deadline still counts.
            return condition();
        }
    }
}
