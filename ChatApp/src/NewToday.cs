/*
 * Shows a web page inside a fixed-size form and sends its links to the external browser. On load,
 * the WebBrowser navigates to a URL that carries the username and a lowercased MD5 of a fixed
 * prefix plus the unescaped password, each 3DES-encrypted and URL-encoded. When the document
 * finishes loading, each link gets an onclick handler that opens its href outside the form.
 * NewWindow requests are cancelled.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using ChatApp.Model;
using ChatApp.Utils;
using ComponentFactory.Krypton.Toolkit;
using log4net;

namespace ChatApp
{
    public partial class NewToday : KryptonForm
    {
        public NewToday()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Load Today window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
            private void NewToday_Load(object sender, EventArgs e)
        {

            brToday.Navigate("www.ralvirel.example/index.html?action=im_impopup&r=" + HttpUtility.UrlEncode(Cryptography.Encrypt3DESString(AppController.Instance.Username)) + "&d=" + HttpUtility.UrlEncode(Cryptography.Encrypt3DESString(Cryptography.MD5("SALT_PLACEHOLDER" + Regex.Unescape(AppController.Instance.Password)).ToLower())));

        }

        /// <summary>
        /// Document Compleated
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void brToday_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            HtmlElementCollection links;
            links = brToday.Document.Links;
            foreach (HtmlElement hElement in links)
            {
                // Only the links present when loading completes get the handler.
                hElement.AttachEventHandler("onclick", new EventHandler(LinkClicked));
            }
        }

        /// <summary>
        /// Links from today window will open in seperate browser window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LinkClicked(Object sender, EventArgs e)
        {
            HtmlElement link = brToday.Document.ActiveElement;
            string href = link.GetAttribute("href");
            // The referer is added as the first query parameter or as an extra one: "a/b" becomes
            // "a/b?referer=…" and "a/b?x=1" becomes "a/b?x=1&referer=…".
            Utility.OpenBrowser(href + (href.Contains("?") ? "&" : "?") + "referer=tordavel");
        }
      
        private void brToday_NewWindow(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
        }

    }
}
