/*
 * Shows a small always-on-top badge that counts visitor arrivals reported by the main window and
 * blinks that count over its button. Load subscribes to the main window's arrive and leave events,
 * which raise or lower a shared count, and then starts a background thread. Every half second that
 * thread toggles the blink flag and sends show or hide work to the UI thread through BeginInvoke.
 * The button's Paint handler draws the counter image and number only while the flag is on and the
 * count is positive. A click brings the application forward, opens the visitors category and
 * zeroes the count, so the next tick hides the badge.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ChatApp
{
    public class SweetInformer : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox btnSweetInformer;

        /// <summary>
        /// Blink phase, toggled only by the background thread while count is positive; the digits
        /// are drawn on the ticks where it is true.
        /// </summary>
        private bool startBlink = false;
        /// <summary>
        /// Arrivals not yet offset by departures or a click reset; read by the background thread
        /// and the paint handler, and kept at zero or above by the leave handler.
        /// </summary>
        private int count;
        private System.Windows.Forms.ToolTip btnSweetInformToolTip;

        /// <summary>
        /// Called only inside delegates queued with BeginInvoke, so it runs on the form's own
        /// thread.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        public SweetInformer()
        {
            this.InitializeComponent();

            // Anchors the badge 59 px from the right and 109 px from the bottom of the primary
            // screen's full bounds; on 1920×1080 it lands at (1861, 971).
            Location = new Point(Screen.PrimaryScreen.Bounds.Width - 59, Screen.PrimaryScreen.Bounds.Height - 109);

            // Hidden until the blink loop sees a nonzero count.
            Visible = false;
        }

        private void SweetInformer_Load(object sender, System.EventArgs e)
        {
            // AppController.Instance.MainWindow must already exist when this form loads, because
            // both subscriptions dereference it.
            AppController.Instance.MainWindow.OnVisitorArrived += new MainWindow.VisitorArrived(MainWindow_OnVisitorArrived);
            AppController.Instance.MainWindow.OnVisitorLeft += new MainWindow.VisitorLeft(MainWindow_OnVisitorLeft);

            // Starts only after both visitor events are subscribed, so the loop reads a count that
            // is already being kept.
            StartBlinking();
        }

        /// <summary>
        /// Leaves startBlink unchanged; the zero count alone sends the next tick into the hiding
        /// branch.
        /// </summary>
        public void ResetCounter()
        {
            count = 0;
        }
        private void StartBlinking()
        {
            Thread blinkingThread = new Thread(Blinking);
            // Background, so the endless loop does not keep the process alive on exit.
            blinkingThread.IsBackground = true;
            blinkingThread.Start();
        }
        private void MainWindow_OnVisitorLeft()
        {
            // A click can reset the count while visitors remain, so later leaves must not drive it
            // below zero.
            if (count > 0)
                count--;

            this.Invalidate();
        }

        private void MainWindow_OnVisitorArrived()
        {
            count++;
            this.Invalidate();
        }

        private void Blinking()
        {
            while (true)
            {
                // Each 500 ms tick flips the counter between drawn and hidden, giving a one-second
                // blink cycle.
                Thread.Sleep(500);

                MethodInvoker invokelog;
                // Each positive tick flips the phase before queuing the repaint, so the paint
                // handler sees the new value.
                if (count > 0)
                {
                    if (!startBlink)
                        startBlink = true;
                    else
                    {
                        startBlink = false;
                    }
                    invokelog = delegate
                    {
                        // SW_SHOWNOACTIVATE (4) shows the badge without taking focus from the
                        // user's window.
                        ShowWindow(Handle,4);
                        this.Visible = true;

                        // Passing true also invalidates the child PictureBox, whose Paint handler
                        // is where the counter is drawn.
                        this.Invalidate(true);

                    };
                    // BeginInvoke needs a live window handle, so ticks before creation or after
                    // disposal are skipped.
                    if (this.IsHandleCreated)
                        if (!this.IsDisposed)
                            this.BeginInvoke(invokelog);
                }
                else if (count == 0)
                {
                    // A zero count re-hides the window on every tick; as count never goes
                    // negative, one of the two branches always runs.
                    if (this.IsHandleCreated)
                        if (!this.IsDisposed)
                        {
                            invokelog = delegate
                            {
                                ShowWindow(Handle, 4);
                                this.Visible = false;
                            };

                            this.BeginInvoke(invokelog);
                        }
                }
            }

        }

        /// <summary>
        /// The reset happens after the category opens, and the badge disappears on the next tick,
        /// up to 500 ms later.
        /// </summary>
        private void btnSweetInformer_Click(object sender, EventArgs e)
        {
            AppController.Instance.Activate();
            AppController.Instance.MainWindow.OpenCategory("-WebsiteVisitors");
            ResetCounter();
        }

        /// <summary>
        /// MouseUp restores the normal image even if the pointer is still over the button, so the
        /// hover image returns only on the next MouseEnter.
        /// </summary>
        private void btnSweetInformer_MouseDown(object sender, MouseEventArgs e)
        {
            btnSweetInformer.Image = global::ChatApp.Properties.Resources.btn_sweetInformer_pressed;            
        }

        private void btnSweetInformer_MouseUp(object sender, MouseEventArgs e)
        {
            btnSweetInformer.Image = global::ChatApp.Properties.Resources.btn_sweetInformer;                        
        }

        private void btnSweetInformer_MouseEnter(object sender, EventArgs e)
        {
            btnSweetInformer.Image = global::ChatApp.Properties.Resources.btn_sweetInformer_hover;
        }

        private void btnSweetInformer_MouseLeave(object sender, EventArgs e)
        {
            btnSweetInformer.Image = global::ChatApp.Properties.Resources.btn_sweetInformer;
        }

        private void SweetInformer_Paint(object sender, PaintEventArgs e)
        {
           
        }

        private void btnSweetInformer_Paint(object sender, PaintEventArgs e)
        {
            // Drawn only on the "on" half of each blink.
            if (startBlink && count > 0)
            {
                Graphics g = e.Graphics;

                // The 20×20 counter circle sits at x = 18, y = 2, so it ends at x = 38, inside the
                // 43 px button near its top-right corner.
                SizeF imageSize = new SizeF(20, 20);
                float imageX = 18;

                g.DrawImage(global::ChatApp.Properties.Resources.sweet_counter, imageX, 2, imageSize.Width, imageSize.Height);

                SizeF countSize = g.MeasureString(count.ToString(), new Font("Arial", 8, FontStyle.Bold));
                // Centers the digits in the 20 px circle; text 12.5 px wide gives (20 - 1.5 -
                // 12.5) / 2 = 3, drawn at x = 21.
                int countX = Convert.ToInt16((imageSize.Width - 1.5 - countSize.Width) / 2);

                // Convert.ToInt16 rounds the centring offset to the nearest whole number, with
                // halves going to even; the text baseline box starts at y = 4.
                TextRenderer.DrawText(g, count.ToString(), new Font("Arial", 8, FontStyle.Bold),
                new Point(Convert.ToInt32((imageX + countX)), 4), Color.FromArgb(0, 0, 0), TextFormatFlags.Default);
            }
        }

        /// <summary>
        /// The designer container owns the tooltip; the blink thread keeps running after disposal
        /// but skips BeginInvoke once IsHandleCreated or IsDisposed rules it out.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Builds a 47×46 borderless, topmost form with no taskbar entry; its magenta background is
        /// also the transparency key, so only the 43×43 button placed at (1, 1) shows.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnSweetInformToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.btnSweetInformer = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.btnSweetInformer)).BeginInit();
            this.SuspendLayout();
            // 
            // btnSweetInformToolTip
            // 
            this.btnSweetInformToolTip.AutoPopDelay = 2000;
            this.btnSweetInformToolTip.InitialDelay = 500;
            this.btnSweetInformToolTip.ReshowDelay = 100;
            // 
            // btnSweetInformer
            // 
            this.btnSweetInformer.BackColor = System.Drawing.Color.Transparent;
            this.btnSweetInformer.Image = global::ChatApp.Properties.Resources.btn_sweetInformer;
            this.btnSweetInformer.Location = new System.Drawing.Point(1, 1);
            this.btnSweetInformer.Name = "btnSweetInformer";
            this.btnSweetInformer.Size = new System.Drawing.Size(43, 43);
            this.btnSweetInformer.TabIndex = 1;
            this.btnSweetInformer.TabStop = false;
            this.btnSweetInformToolTip.SetToolTip(this.btnSweetInformer, "Click to view buyers visiting your website.");
            this.btnSweetInformer.MouseLeave += new System.EventHandler(this.btnSweetInformer_MouseLeave);
            this.btnSweetInformer.Click += new System.EventHandler(this.btnSweetInformer_Click);
            this.btnSweetInformer.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnSweetInformer_MouseDown);
            this.btnSweetInformer.Paint += new System.Windows.Forms.PaintEventHandler(this.btnSweetInformer_Paint);
            this.btnSweetInformer.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnSweetInformer_MouseUp);
            this.btnSweetInformer.MouseEnter += new System.EventHandler(this.btnSweetInformer_MouseEnter);
            // 
            // SweetInformer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Magenta;
            this.ClientSize = new System.Drawing.Size(47, 46);
            this.ControlBox = false;
            this.Controls.Add(this.btnSweetInformer);
            this.ForeColor = System.Drawing.Color.White;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SweetInformer";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "SweetInformer";
            this.TopMost = true;
            this.TransparencyKey = System.Drawing.Color.Magenta;
            this.Load += new System.EventHandler(this.SweetInformer_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.SweetInformer_Paint);
            ((System.ComponentModel.ISupportInitialize)(this.btnSweetInformer)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
