using System.Windows.Forms;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Message;

namespace ChatApp.Handlers
{
    /// <summary>
    /// Puts each incoming chat or group message into its conversation window, opening one when needed.
    /// </summary>
    public class MessageHandler
    {
        public void OnMessage(Packet p)
        {
            MessagePacket message = p as MessagePacket;
            if (message == null || message is MessageErrorPacket || message.From == null || (string.IsNullOrEmpty(message.Body) && !message.IsCCNotification))
                return;
            AppController controller = AppController.Instance;
            controller.MainWindow.BeginInvoke(new MethodInvoker(delegate
            {
                MessagingWindow window;
                if (!string.IsNullOrEmpty(message.AccountCCList) && !string.IsNullOrEmpty(message.Thread))
                    window = (MessagingWindow)controller.ActiveChatUsers[message.Thread] ?? controller.CreateGroupMessageWindow(message.Thread, message.From, false, false, null);
                else
                    window = controller.GetMessageWindow(message.From);
                window.Show();
                window.AddMessageToHistory(message);
            }));
        }
    }
}
