/*
 * Downloads the files listed in a remote XML manifest into a temporary folder under the
 * application's startup path, then sets an update flag in the registry. StartUpdate starts
 * DownloadLatestTordavel on a new thread and passes it the restart flag as an object. The worker
 * gets the manifest from WebServiceController and downloads each listed file with one WebClient.
 * It skips any entry whose target path IsInsideFolder finds outside the temp folder. Any exception
 * ends the worker silently, so the remaining files, the registry flag and the restart are all left
 * undone.
 */
using System;
using System.IO;
using System.Xml;
using System.Net;
using Microsoft.Win32;
using System.Threading;
using System.Windows.Forms;
using ChatApp.Utils;

namespace ChatApp.Controllers
{
    public class UpdateManager
    {
        /// <summary>
        /// Target folder for every download; each manifest path is appended to it after a
        /// backslash.
        /// </summary>
        private string STARTUP_PATH = System.Windows.Forms.Application.StartupPath + "\\Updater\\Temp";

        #region UpdateManager Constructor
        /// <summary>
        /// UpdateManager Constructor
        /// </summary>
        public UpdateManager()
        {

        }
        #endregion

        /// <summary>
        /// Download the Files
        /// </summary>
        public void StartUpdate(bool restartApplication)
        {

            // The download runs on its own thread so the caller is not blocked, and the restart
            // flag travels boxed as the thread parameter.
            Thread downloadTreadMate = new Thread(new ParameterizedThreadStart(DownloadLatestTordavel));

            downloadTreadMate.Start(restartApplication);
        }


        #region Download TordaVel Latest version
        /// <summary>
        /// to Download the lates version of Tordavel
        /// </summary>
        private void DownloadLatestTordavel(object restartApplication)
        {
            string updateXML = string.Empty;

            try
            {
                WebServiceController updateController = new WebServiceController();

                updateXML = updateController.GetUpdateXML();

                if (!string.IsNullOrEmpty(updateXML))
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    // With no resolver set, external DTDs or entities referenced by the manifest
                    // are not fetched while it is parsed.
                    xmlDocument.XmlResolver = null;
                    xmlDocument.LoadXml(updateXML);

                    DirectoryInfo dirInfo = new DirectoryInfo(STARTUP_PATH);
                    if (!dirInfo.Exists)
                    {
                        dirInfo.Create();
                    }

                    if (xmlDocument != null && xmlDocument.ChildNodes != null && xmlDocument.ChildNodes.Count > 0)
                    {

                        WebClient wc = new WebClient();
                        wc.Proxy = Utility.GetProxy();
                        // Each child of the manifest's root element describes one file: attribute
                        // 0 holds the base URL and attribute 1 the relative path, so the order of
                        // the attributes matters.
                        foreach (XmlNode node in xmlDocument.ChildNodes[0].ChildNodes)
                        {
                            if (!node.Attributes[0].Value.ToString().Contains("http://") && !node.Attributes[0].Value.ToString().Contains("https://"))
                            {
                                node.Attributes[0].Value = "http://" + node.Attributes[0].Value;
                            }
                            if (!IsInsideFolder(STARTUP_PATH, STARTUP_PATH + "\\" + node.Attributes[1].Value))
                            {
                                continue;
                            }
                            // DownloadFile needs the parent folder to exist, so a path such as
                            // lib\a.dll first creates Temp\lib.
                            if (node.Attributes[1].Value.LastIndexOf('\\') >= 0 && !Directory.Exists(STARTUP_PATH + "\\" + node.Attributes[1].Value.Substring(0, node.Attributes[1].Value.LastIndexOf('\\')).ToString()))
                            {
                                Directory.CreateDirectory(STARTUP_PATH + "\\" + node.Attributes[1].Value.Substring(0, node.Attributes[1].Value.LastIndexOf('\\')).ToString());
                            }
                            // The URL is the base followed directly by the relative path, with no
                            // separator added, so the base has to end in one.
                            wc.DownloadFile(node.Attributes[0].Value.ToString() + node.Attributes[1].Value.ToString(), STARTUP_PATH + "\\" + node.Attributes[1].Value.ToString());
                        }
                    }
                    // to make a software update under Tordavel Key
                    RegistryKey registryKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\RalviRel\TordaVel");
                    //to mark that there is a software update.
                    registryKey.SetValue("TordaVelUpdate", "true");
                    registryKey.Close();
                }
                // This runs even when the manifest came back empty; Convert.ToBoolean turns the
                // boxed thread parameter back into a bool.
                if (Convert.ToBoolean(restartApplication))
                {
                    Application.Restart();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Resolves both paths with GetFullPath and compares them as a case-insensitive prefix. The
        /// trailing separator stops a folder named Temp2 from matching Temp. For example,
        /// Temp\..\..\x.dll resolves above Temp, so the method returns false.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            string basePath = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

    }
}
