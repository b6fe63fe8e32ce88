/*
 * A borderless, top-most startup screen polls a controller from a background thread, shows the
 * controller's clock and startup mode, and hands over to another executable once the mode allows
 * it. Each pass of the loop builds a CommandDevice, connects it, and waits up to two seconds for
 * its ConnectionChanged event to release an AutoResetEvent. It then marshals the time and the mode
 * onto the UI thread. A UI timer animates the progress bar and counts down a watchdog that each
 * time update refills. In Boot or Normal mode the form disposes the transport, starts the next
 * program and closes itself.
 */
namespace Start
{
    #region Using Directives

    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Threading;
    using System.Diagnostics;

    using ABB.Robotics.Paint.CommandDevice;
    using ABB.Robotics.Paint.Log.Network;
    using ABB.Robotics.Paint.Logging;
    using ABB.Robotics.Paint.TPU.Controls;
    using ABB.Robotics.Paint.TPU.Hardware.PxTPU;

    #endregion

    public class FrmMain : Form
    {
        /// <summary>
        /// Counted in timer ticks, not in seconds.
        /// </summary>
        private const int _watchdogTimeout = 25;

        private Thread _thread;
        private StartupMode _startupMode;
        /// <summary>
        /// UpdateTime sets this to 25 and each tick decrements it. The ticks see 25 down to 0
        /// without effect, so the 27th tick without an update sees -1 and resets the hardware. It
        /// then resets again on every later tick until an update refills it.
        /// </summary>
        private volatile int _watchDog;
        private Transport _transport;

        /// <summary>
        /// Set by commandDevice_ConnectionChanged only when a connection comes up. Because it is
        /// auto-reset, each WaitOne in Run consumes one signal.
        /// </summary>
        private AutoResetEvent _waitForConnection;
        private System.ComponentModel.IContainer components;

        private TpuPictureBox pbStatus;
        private TpuLabel lblStatus;
        private TpuLabel lblTime;
        private ImageList imgList;
        private System.Windows.Forms.Timer timer;
        private TpuProgressBar progressController;

        public FrmMain()
        {
            this.InitializeComponent();

            _transport = Transport.Instance;
            this.pbStatus.Image = this.imgList.Images[0];
            this.pbStatus.Invalidate();
            this.lblStatus.Invalidate();

            this._waitForConnection = new AutoResetEvent(false);

            // Marked as background, so this endless loop does not keep the process alive after the
            // form closes.
            _thread = new Thread(this.Run);
            _thread.IsBackground = true;
            _thread.Priority = ThreadPriority.BelowNormal;
            _thread.Start();
            _watchDog = _watchdogTimeout;
            this.timer.Enabled = true;
        }

        #region Methods

        /// <summary>
        /// Lets Invoke and BeginInvoke pass one typed argument to a UI-thread method.
        /// </summary>
        private delegate void Handler<T>(T value);

        private void UpdateStatus(StartupMode startupMode)
        {
            // A repeated mode is ignored, so StartFramework runs only when the mode changes to
            // Boot or Normal.
            if (startupMode == _startupMode)
            {
                return;
            }

            // Falling back from a known mode to Unknown resets the hardware.
            if ((_startupMode != StartupMode.Unknown) && (startupMode == StartupMode.Unknown))
            {
                this.Reset();
            }

            // Assigned before the switch because StartFramework reads _startupMode to choose which
            // executable to launch.
            _startupMode = startupMode;

            switch (startupMode)
            {
                case StartupMode.Coldstart:
                    this.UpdateStatusText("Cold start in progress...");
                    break;
                case StartupMode.Restart:
                    this.UpdateStatusText("Restart in progress...");
                    break;
                case StartupMode.Unpack:
                    this.UpdateStatusText("Unpacking System...");
                    break;
                case StartupMode.Unknown:
                    this.UpdateStatusText("Unknown startup mode!");
                    break;
                case StartupMode.Boot:
                    this.UpdateStatusText("Starting BootServer...");
                    this.StartFramework();
                    break;
                case StartupMode.Normal:
                    this.UpdateStatusText("Starting System...");
                    this.StartFramework();
                    break;
            }
        }

        private void UpdateTime(string time)
        {
            _watchDog = _watchdogTimeout;

            this.lblTime.Text = time;
            this.lblTime.Invalidate();
        }

        private void Run()
        {
            while (true)
            {
                try
                {
                    if (_startupMode == StartupMode.Unknown)
                    {
                        // BeginInvoke queues the text and does not wait for the UI thread.
                        this.BeginInvoke(new Handler<string>(this.UpdateStatusText), "Searching for a robotcontroller system...");
                    }

                    // A fresh device is created on every pass and disposed when the pass ends.
                    using (var commandDevice = new CommandDevice())
                    {
                        // The handler is attached before Connect so that a connection raised
                        // during Connect is still seen.
                        commandDevice.ConnectionChanged += new CommandDevice.Handler<bool>(this.commandDevice_ConnectionChanged);
                        commandDevice.Connect();

                        // If no connection arrives within 2000 ms, this pass ends and the loop
                        // tries again.
                        if (_waitForConnection.WaitOne(2000, false))
                        {
                            // Invoke blocks until the UI thread has applied the time, then the
                            // mode, in that order.
                            this.Invoke(new Handler<string>(this.UpdateTime), commandDevice.Time);
                            this.Invoke(new Handler<StartupMode>(this.UpdateStatus), commandDevice.StartupMode);
                        }
                    }
                }
                catch(Exception ex)
                {
                    Log.Exception(ex);
                    // After a failure the loop pauses before retrying instead of spinning.
                    Thread.Sleep(2000);
                }
            }
        }

        private void commandDevice_ConnectionChanged(bool value)
        {
            Log.Msg(Log.Severity.Info, "commandDevice_ConnectionChanged");
            if (value)
            {
                this._waitForConnection.Set();
            }
        }

        private void UpdateStatusText(string text)
        {
            this.lblStatus.Text = text;
        }

        private void Reset()
        {
            var hardware = new Hardware();

            hardware.Reset();
        }

        private void StartFramework()
        {
            try
            {
                var psi = new ProcessStartInfo();
                psi.UseShellExecute = false;
                psi.WorkingDirectory = @"\tps";

                // Boot launches one program. Every other mode that reaches here (only Normal)
                // launches the controller startup program.
                if(_startupMode == StartupMode.Boot)
                {
                    psi.FileName = @"\tps\ABB.Robotics.Paint.TPU.exe";
                }
                else
                {
                    psi.FileName = @"\tps\ControllerStartup.exe";
                }

                // The transport is released before the next program starts. Failures here and in
                // Process.Start are ignored, so the form closes either way.
                try
                {
                    this._transport.Dispose();
                }
                catch { }

                try
                {
                    Process.Start(psi);
                }
                catch { }

                // Closing the main form ends Application.Run.
                this.Close();
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        #endregion

        #region Windows Designer Generated Code

        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Wraps from 99 back to 0, so the bar cycles endlessly.
                this.progressController.Value = (this.progressController.Value + 1) % 100;

                this.progressController.Invalidate();

                // The watchdog is only enforced once a known startup mode has been seen.
                if ((_watchDog-- < 0) && (_startupMode != StartupMode.Unknown))
                {
                    this.Reset();
                }
            }
            catch(Exception ex)
            {
                Log.Exception(ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
            this.pbStatus = new ABB.Robotics.Paint.TPU.Controls.TpuPictureBox();
            this.lblStatus = new ABB.Robotics.Paint.TPU.Controls.TpuLabel();
            this.lblTime = new ABB.Robotics.Paint.TPU.Controls.TpuLabel();
            this.imgList = new System.Windows.Forms.ImageList();
            this.timer = new System.Windows.Forms.Timer();
            this.progressController = new ABB.Robotics.Paint.TPU.Controls.TpuProgressBar();
            this.SuspendLayout();
            // 
            // pbStatus
            // 
            this.pbStatus.BackColor = System.Drawing.Color.WhiteSmoke;
            this.pbStatus.DoubleBuffered = false;
            this.pbStatus.Image = null;
            this.pbStatus.Location = new System.Drawing.Point(95, 33);
            this.pbStatus.Name = "pbStatus";
            this.pbStatus.Size = new System.Drawing.Size(128, 128);
            this.pbStatus.TabIndex = 0;
            this.pbStatus.Text = "tpuPictureBox1";
            // 
            // lblStatus
            // 
            this.lblStatus.Alignment = System.Drawing.StringAlignment.Center;
            this.lblStatus.BackColor = System.Drawing.Color.WhiteSmoke;
            this.lblStatus.DoubleBuffered = false;
            this.lblStatus.LineAlignment = System.Drawing.StringAlignment.Center;
            this.lblStatus.Location = new System.Drawing.Point(3, 167);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(312, 24);
            this.lblStatus.TabIndex = 1;
            this.lblStatus.Text = "-";
            this.lblStatus.Transparent = true;
            // 
            // lblTime
            // 
            this.lblTime.Alignment = System.Drawing.StringAlignment.Far;
            this.lblTime.BackColor = System.Drawing.Color.WhiteSmoke;
            this.lblTime.DoubleBuffered = false;
            this.lblTime.Location = new System.Drawing.Point(229, 3);
            this.lblTime.Name = "lblTime";
            this.lblTime.Size = new System.Drawing.Size(81, 24);
            this.lblTime.TabIndex = 1;
            this.lblTime.Text = "-";
            this.lblTime.Transparent = true;
            // 
            // imgList
            // 
            this.imgList.ImageSize = new System.Drawing.Size(128, 128);
            this.imgList.Images.Clear();
            this.imgList.Images.Add(((System.Drawing.Image)(resources.GetObject("Keyboard128"))));
            // 
            // timer
            // 
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // progressController
            // 
            this.progressController.Location = new System.Drawing.Point(0, 216);
            this.progressController.Name = "progressController";
            this.progressController.Size = new System.Drawing.Size(320, 24);
            this.progressController.TabIndex = 2;
            // 
            // FrmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ClientSize = new System.Drawing.Size(320, 240);
            this.ControlBox = false;
            this.Controls.Add(this.progressController);
            this.Controls.Add(this.lblTime);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.pbStatus);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmMain";
            this.Text = "Start";
            this.TopMost = true;
            this.ResumeLayout(false);
        }
        #endregion
    }
}
