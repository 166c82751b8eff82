/*
 * Declares an empty MessageStoreController class in the ChatApp namespace, with no members.
 */
using ChatApp.Model;
using log4net;
using ChatApp.Utils;
using System.Windows.Forms;
using ChatApp.Controllers;

namespace ChatApp
{
    public class MessageStoreController
    {
    }

   
}
