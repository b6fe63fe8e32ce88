// Stand-in for ABB's pendant controls (ABB.Robotics.Paint.TPU.Controls), which are not to be had: plain
// Windows Forms controls with the members that Start's designer code sets.
namespace ABB.Robotics.Paint.TPU.Controls
{
    #region Using Directives

    using System;
    using System.Drawing;
    using System.Windows.Forms;

    #endregion

    public class TpuLabel : Control
    {
        private bool _transparent;

        public StringAlignment Alignment { get; set; }

        public StringAlignment LineAlignment { get; set; }

        public new bool DoubleBuffered
        {
            get
            {
                return base.DoubleBuffered;
            }
            set
            {
                base.DoubleBuffered = value;
            }
        }

        public bool Transparent
        {
            get
            {
                return this._transparent;
            }
            set
            {
                this._transparent = value;
                this.Invalidate();
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            this.Invalidate();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (!this._transparent || (this.Parent == null))
            {
                base.OnPaintBackground(e);
                return;
            }

            var state = e.Graphics.Save();
            e.Graphics.TranslateTransform(-this.Left, -this.Top);
            this.InvokePaintBackground(this.Parent, new PaintEventArgs(e.Graphics, this.Bounds));
            e.Graphics.Restore(state);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            using (var format = new StringFormat())
            using (var brush = new SolidBrush(this.ForeColor))
            {
                format.Alignment = this.Alignment;
                format.LineAlignment = this.LineAlignment;
                e.Graphics.DrawString(this.Text, this.Font, brush, this.ClientRectangle, format);
            }
        }
    }

    public class TpuPictureBox : PictureBox
    {
        public new bool DoubleBuffered
        {
            get
            {
                return base.DoubleBuffered;
            }
            set
            {
                base.DoubleBuffered = value;
            }
        }
    }

    public class TpuProgressBar : ProgressBar
    {
    }
}
