/*
 * Turns emoticon codes in a chat message into HTML img tags that point to GIF files under the
 * application's Images\emoticons folder. The code-to-tag table is static and filled by the
 * constructor. getInstance creates one shared instance on its first call, so the table is normally
 * built only once. ParseString then walks every code in the table and replaces each occurrence in
 * the message.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace ChatApp.Utils
{
    public class Emoticons
    {
        /// <summary>
        /// Keys are the codes and values are the full tag strings. Hashtable.Add throws
        /// ArgumentException on an existing key, so a second construction fails on its first entry,
        /// for example calling new Emoticons() after getInstance.
        /// </summary>
        private static Hashtable emoticonList = new Hashtable();
        private static Emoticons emoticon = null;

        /// <summary>
        /// Creates the instance when the field is still null, and returns that same instance on
        /// later calls.
        /// </summary>
        public static Emoticons getInstance()
        {
            if (emoticon == null)
            {
                emoticon = new Emoticons();
            }
            return emoticon;
        }

        /// <summary>
        /// Letter codes are added in both cases because String.Replace matches ordinally and
        /// case-sensitively. Codes without letters, such as ":$" and ";)", need only one entry.
        /// Each image path is fixed from Application.StartupPath when the table is built.
        /// </summary>
        public Emoticons()
        {
            emoticonList.Add(":K", "<img src = '" + (Application.StartupPath + "\\Images\\emoticons\\nerd.gif") + "' border = '0' />");
            emoticonList.Add(":k", "<img src = '" + (Application.StartupPath + "\\Images\\emoticons\\nerd.gif") + "' border = '0' />");
            emoticonList.Add(":(", "<img src = '" + (Application.StartupPath + "\\Images\\emoticons\\sad.gif") + "' border = '0' />");
            emoticonList.Add(":-(", "<img src = '" + (Application.StartupPath + "\\Images\\emoticons\\sad.gif") + "' border = '0' />");
            emoticonList.Add(":s", "<img src = '" + (Application.StartupPath + "\\Images\\emoticons\\sick.gif") + "' border = '0' />");
            emoticonList.Add(":S", "<img src = '" + (Application.StartupPath + "\\Images\\emoticons\\sick.gif") + "' border = '0' />");
            emoticonList.Add(":)", "<img src = '" + (Application.StartupPath + "\\Images\\emoticons\\smile-face.gif") + "' border = '0' />");
            emoticonList.Add(":-)", "<img src = '" + (Application.StartupPath + "\\Images\\emoticons\\smile-face.gif") + "' border = '0' />");
            emoticonList.Add(":d", "<img src = '" + (Application.StartupPath + "\\Images\\emoticons\\happy.gif") + "' border = '0' />");
            emoticonList.Add(":D", "<img src = '" + (Application.StartupPath + "\\Images\\emoticons\\happy.gif") + "' border = '0' />");
            emoticonList.Add(":c", "<img src = '" + (Application.StartupPath + "\\Images\\emoticons\\smile.gif") + "' border = '0' />");
            emoticonList.Add(":C", "<img src = '" + (Application.StartupPath + "\\Images\\emoticons\\smile.gif") + "' border = '0' />");
            emoticonList.Add(":p", "<img src = '" + (Application.StartupPath + "\\Images\\emoticons\\tongue.gif") + "' border = '0' />");
            emoticonList.Add(":P", "<img src = '" + (Application.StartupPath + "\\Images\\emoticons\\tongue.gif") + "' border = '0' />");
            emoticonList.Add(":x", "<img src = '" + (Application.StartupPath + "\\Images\\emoticons\\angry.gif") + "' border = '0' />");
            emoticonList.Add(":X", "<img src = '" + (Application.StartupPath + "\\Images\\emoticons\\angry.gif") + "' border = '0' />");
            emoticonList.Add(":$", "<img src = '" + (Application.StartupPath + "\\Images\\emoticons\\blushing.gif") + "' border = '0' />");
            emoticonList.Add(":b", "<img src = '" + (Application.StartupPath + "\\Images\\emoticons\\cool.gif") + "' border = '0' />");
            emoticonList.Add(":B", "<img src = '" + (Application.StartupPath + "\\Images\\emoticons\\cool.gif") + "' border = '0' />");
            emoticonList.Add(":'(", "<img src = '" + (Application.StartupPath + "\\Images\\emoticons\\crying.gif") + "' border = '0' />");
            emoticonList.Add(":l", "<img src = '" + (Application.StartupPath + "\\Images\\emoticons\\laughing.gif") + "' border = '0' />");
            emoticonList.Add(":L", "<img src = '" + (Application.StartupPath + "\\Images\\emoticons\\laughing.gif") + "' border = '0' />");
            emoticonList.Add(":o", "<img src = '" + (Application.StartupPath + "\\Images\\emoticons\\surprised.gif") + "' border = '0' />");
            emoticonList.Add(":O", "<img src = '" + (Application.StartupPath + "\\Images\\emoticons\\surprised.gif") + "' border = '0' />");
            emoticonList.Add(";)", "<img src = '" + (Application.StartupPath + "\\Images\\emoticons\\winking.gif") + "' border = '0' />");
        }

        /// <summary>
        /// Applies the codes one after another to the growing string, in the Hashtable's
        /// unspecified key order. Each pass sees the earlier replacements, so a code occurring
        /// inside an inserted tag would be replaced as well. For example, "hi :)" becomes "hi "
        /// followed by the img tag for smile-face.gif. An empty message comes back unchanged, while
        /// a null message throws on the first Replace.
        /// </summary>
        public string ParseString(string message)
        {
            foreach (string code in emoticonList.Keys)
            {
                message = message.Replace(code, emoticonList[code].ToString());
            }
            return message;
        }
    }
}
