using System;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using ChatApp.DLL;
using ChatApp.Model;
using ComponentFactory.Krypton.Toolkit;
using Raldatro.DrareTro.Base;

namespace ChatApp
{
    /// <summary>
    /// Shows the stored conversation with one contact, as plain text.
    /// </summary>
    public class frmMessageHistory : KryptonForm
    {
        private readonly TextBox history = new TextBox();

        public frmMessageHistory()
        {
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(420, 360);
            history.Multiline = true;
            history.ReadOnly = true;
            history.ScrollBars = ScrollBars.Vertical;
            history.SetBounds(12, 12, 396, 300);
            history.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            Button clear = new Button();
            clear.Text = "Clear";
            clear.SetBounds(332, 324, 76, 26);
            clear.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            // Deletes the stored history with this contact and empties the view.
            clear.Click += delegate { new MessageHistoryDLL().DeleteMessageHistory(RemoteUser); history.Clear(); };
            Controls.Add(history);
            Controls.Add(clear);
            // History is loaded on Load, so RemoteUser and FullName must be set between
            // construction and Show.
            Load += delegate { ShowHistory(); };
        }

        public JabberID RemoteUser { get; set; }
        public string FullName { get; set; }

        public string HistoryText
        {
            get { return history.Text; }
        }

        private void ShowHistory()
        {
            Text = "Message History - " + FullName;
            StringBuilder sb = new StringBuilder();
            foreach (MessageHistoryInfo info in new MessageHistoryDLL().GetMessageHistory(RemoteUser))
            {
                string html = HttpUtility.HtmlDecode(info.Message);
                // Stored text is HTML-encoded. The first decode brings back the markup; line
                // breaks then become spaces and tags are removed, and a second decode resolves the
                // entities in the text. For example, "&lt;b&gt;a&amp;amp;b&lt;/b&gt;" becomes
                // "<b>a&amp;b</b>", then "a&amp;b", then "a&b".
                string line = HttpUtility.HtmlDecode(Regex.Replace(Regex.Replace(html, "<br\\s*/?>", " "), "<[^>]+>", string.Empty));
                // "g" is the short date and short time of the current culture.
                sb.AppendLine(info.Date.ToString("g") + "  " + line.Trim());
            }
            history.Text = sb.ToString();
        }
    }
}
