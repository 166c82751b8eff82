using System;
using System.Windows.Forms;

namespace Raldatro.Trace
{
    public class WTraceDisplay : Form
    {
        private readonly TextBox _traceText;
        private readonly DisplayTraceListener _listener;

        public WTraceDisplay()
        {
            Text = "Trace";
            Width = 800;
            Height = 500;
            _traceText = new TextBox { Multiline = true, ReadOnly = true, WordWrap = false, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill };
            Controls.Add(_traceText);
            _listener = new DisplayTraceListener(this);
            _listener.Start();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            _listener.Stop();
            base.OnFormClosed(e);
        }

        private void AppendLine(string line)
        {
            _traceText.AppendText(line + Environment.NewLine);
        }

        private class DisplayTraceListener : TraceListener
        {
            private readonly WTraceDisplay _display;

            public DisplayTraceListener(WTraceDisplay display)
                : base("WTraceDisplay")
            {
                _display = display;
            }

            public override void WriteLine(TraceMessage message)
            {
                // BeginInvoke throws while there is no window handle, so messages before the form
                // is first shown, or after it is disposed, are dropped.
                if (_display.IsHandleCreated && !_display.IsDisposed)
                {
                    // Posts the append to the form's thread and returns at once, so the caller
                    // never waits on the UI.
                    _display.BeginInvoke(new Action<string>(_display.AppendLine), message.ToString());
                }
            }
        }
    }
}
