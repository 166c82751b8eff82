/*
 * Declares three empty classes, ConfigStoreController, MessageStore and ConfigStore, with no
 * members or behavior.
 */
using log4net;
using ChatApp.Utils;
using System.Xml.XPath;

namespace ChatApp
{
    public class ConfigStoreController
    {
    }

    public class MessageStore
    {
    }

    public class ConfigStore
    {
    }
}
