/*
 * Fetches an XML version description from a configured web link, keeps its Available, Required and
 * Upgrade values, and compares them with the installed version to decide whether to warn, ask or
 * stay silent. CheckVersion drives the flow: it calls LoadVersion, reads the installed version
 * from LeafRegistryHelper and the last offered one from ConfigurationManager, then stores the
 * available version as last checked. Versions are compared number by number per dotted part
 * through CompareVersions. When an update is forced or accepted, StartProcess opens either the
 * update or the upgrade link, chosen by whether the installed version is below the Upgrade value.
 */
using System;
using System.Text;
using System.Data;
using System.Windows.Forms;
using System.Diagnostics;
using System.Xml;
using System.IO;
using System.Globalization;
using System.Net;

using utils.controls;

namespace utils.helpers
{
    /// <summary>
    /// Класс, отвечающий за контроль обновления программного обеспечения через WEB
    /// </summary>
    public class AppUpdateManager : IDisposable
    {
        public AppUpdateManager()
        {
        }

        /// <summary>
        /// Empty until LoadVersion finds the matching tags; the values then persist across calls on
        /// the same instance.
        /// </summary>
        private string availableVer = string.Empty;
        /// <summary>
        /// Set to "-1" when Required is present but Upgrade is missing, which parses as -1 and so
        /// puts any non-negative installed version on the upgrade branch.
        /// </summary>
        private string upgradeVer = string.Empty;
        private string requiredVer = string.Empty;

        /// <summary>
        /// Only runs if Dispose was never called, since Dispose suppresses finalization.
        /// </summary>
        ~AppUpdateManager()
        {
            Dispose();
        }

        /// <summary>
        /// Загрузка информации о версии из интернета
        /// </summary>
        /// <param name="owner">Главная форма для получения координат и окна свойства Modal</param>
        public bool LoadVersion(Form owner, IWebProxy proxy)
        {
            try
            {
                // The link comes from configuration; the 15000 ms timeout means a 15 second wait
                // at most before GetResponse throws and false is returned.
                WebRequest webRequest = WebRequest.CreateDefault(new Uri(ConfigurationManager.GetString("LINK_VERSION_ZALNORIX")));
                webRequest.Timeout = 15000;

                // A null proxy means no proxy.
                ConfigurationManager.ToConsole("WebProxy settings - {0}", Convert.ToString(proxy));

                webRequest.Proxy = proxy;

                using (WebResponse webResponse = webRequest.GetResponse())
                {
                    Stream responseImageStream = webResponse.GetResponseStream();

                    XmlDocument document = new XmlDocument();
                    // With no resolver, external DTDs and entities in the downloaded XML are not
                    // fetched.
                    document.XmlResolver = null;

                    document.Load(responseImageStream);

                    // The tags are looked up anywhere in the document, and only the first match of
                    // each is used. Each read depends on the one before: Required is read only if
                    // Available exists, Upgrade only if Required exists. A missing Version or
                    // Available tag leaves earlier values in place, yet the method still returns
                    // true.
                    XmlNodeList nodeType = document.GetElementsByTagName("Version");

                    if (nodeType.Count > 0)
                    {
                        nodeType = document.GetElementsByTagName("Available");

                        if (nodeType.Count > 0)
                        {
                            this.availableVer = nodeType[0].InnerText;

                            nodeType = document.GetElementsByTagName("Required");

                            if (nodeType.Count > 0)
                            {
                                this.requiredVer = nodeType[0].InnerText;

                                nodeType = document.GetElementsByTagName("Upgrade");

                                if (nodeType.Count > 0) this.upgradeVer = nodeType[0].InnerText;
                                else this.upgradeVer = Convert.ToString(-1);
                            }
                        }
                    }

                    webResponse.Close();

                    webRequest = null;
                }

                return true;
            }
            catch (Exception)
            {
                // Any network or XML error yields false and the fields keep whatever they held
                // before.
                return false;
            }
        }

        /// <summary>
        /// Проверка версий
        /// </summary>
        /// <param name="owner">Главная форма для получения координат и окна свойства Modal</param>
        /// <param name="comparetoLV">Компарить не к текущей версии, а к предыдущему сообщению. Противном случае компарить к текущей версии</param>
        public UpdateState CheckVersion(Form owner, bool comparetoLV, IWebProxy proxy)
        {
            try
            {
                if (LoadVersion(owner, proxy))
                {
                    // Without an installed version nothing is compared, and LastCheckedVersion
                    // stays unchanged.
                    if (LeafRegistryHelper.CurrentVersion == string.Empty) return UpdateState.NOTHING;

                    string current = LeafRegistryHelper.CurrentVersion;

                    // With comparetoLV set, the last offered version replaces the installed one. A
                    // user who already saw 2.1 is therefore not prompted again until a newer
                    // version appears.
                    if (comparetoLV == true && ConfigurationManager.LastCheckedVersion != string.Empty)
                    {
                        current = ConfigurationManager.LastCheckedVersion;
                    }

                    // Recorded before any dialog, so the value is saved even if a later step
                    // throws.
                    ConfigurationManager.LastCheckedVersion = AvailableVer;

                    // Совпадает версия пользовательской программы и веб ресурса
                    if (CompareVersions(current, AvailableVer) == 0) return UpdateState.NOTHING;

                    // Критические обновления программы
                    if (CompareVersions(current, RequiredVer) < 0)
                    {
                        // Example: installed 1.2, Required 1.5, Upgrade 1.4 gives 1.2 < 1.4, so
                        // the update link opens. With Upgrade 1.0 the upgrade link opens instead.
                        // Both cases warn first and return CRITICAL.
                        if (CompareVersions(current, UpgradeVer) < 0)
                        {
                            MessageForm.Show(owner, ConfigurationManager.GetString("WARNING_CHECK_VERSION3"),
                                ConfigurationManager.GetString("DEFAULT_CAPTION"), TypeIcon.WARNING);

                            StartProcess(ConfigurationManager.GetString("LINK_UPDATE_ZALNORIX", Uri.EscapeDataString(Convert.ToString(AvailableVer, CultureInfo.InvariantCulture))));

                            return UpdateState.CRITICAL;
                        }

                        if (CompareVersions(current, UpgradeVer) >= 0)
                        {
                            MessageForm.Show(owner, ConfigurationManager.GetString("WARNING_CHECK_VERSION3"),
                                ConfigurationManager.GetString("DEFAULT_CAPTION"), TypeIcon.WARNING);

                            StartProcess(ConfigurationManager.GetString("LINK_UPGRADE_ZALNORIX", Uri.EscapeDataString(Convert.ToString(AvailableVer, CultureInfo.InvariantCulture))));

                            return UpdateState.CRITICAL;
                        }
                    }

                    // Optional case: Required <= current < Available. The user is asked, and Yes
                    // opens the matching link and returns CRITICAL, while No returns VALID.
                    if (CompareVersions(RequiredVer, current) <= 0 && CompareVersions(current, AvailableVer) < 0)
                    {
                        if (CompareVersions(current, UpgradeVer) < 0)
                        {
                            if (QuestionForm.Show(owner, ConfigurationManager.GetString("WARNING_CHECK_VERSION2"),
                                ConfigurationManager.GetString("DEFAULT_CAPTION"), TypeIcon.QUESTION) == DialogResult.Yes)
                            {
                                StartProcess(ConfigurationManager.GetString("LINK_UPDATE_ZALNORIX", Uri.EscapeDataString(Convert.ToString(AvailableVer, CultureInfo.InvariantCulture))));

                                return UpdateState.CRITICAL;
                            }
                            return UpdateState.VALID;
                        }

                        if (CompareVersions(current, UpgradeVer) >= 0)
                        {
                            if (QuestionForm.Show(owner, ConfigurationManager.GetString("WARNING_CHECK_VERSION1"),
                                ConfigurationManager.GetString("DEFAULT_CAPTION"), TypeIcon.QUESTION) == DialogResult.Yes)
                            {
                                StartProcess(ConfigurationManager.GetString("LINK_UPGRADE_ZALNORIX", Uri.EscapeDataString(Convert.ToString(AvailableVer, CultureInfo.InvariantCulture))));

                                return UpdateState.CRITICAL;
                            }
                            return UpdateState.VALID;
                        }
                    }

                    // Reached when the compared version is above Available and not below Required.
                    ConfigurationManager.LastCheckedVersion = Convert.ToString(AvailableVer, CultureInfo.InvariantCulture);
                }
                return UpdateState.NOTHING;
            }
            catch (Exception exc)
            {
                // This also catches exceptions from the dialogs and from StartProcess, since
                // StartProcess lets them propagate.
                ConfigurationManager.ToConsole("When checking of the version have occured error {0}", exc.Message);

                return UpdateState.NOTHING;
            }
        }

        public string AvailableVer
        {
            get { return availableVer; }
        }

        public string UpgradeVer
        {
            get { return upgradeVer; }
        }

        public string RequiredVer
        {
            get { return requiredVer; }
        }

        /// <summary>
        /// Compares two dotted versions part by part as numbers, so 1.10 follows 1.9; a missing or
        /// unreadable part counts as 0.
        /// </summary>
        private static int CompareVersions(string a, string b)
        {
            // Example: "1.9" vs "1.10" compares 1 with 1, then 9 with 10, giving -1. "2.0" vs "2"
            // gives 0 because the missing part counts as 0. A null argument throws on Split.
            string[] x = a.Split('.'), y = b.Split('.');
            for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
            {
                int p = 0, q = 0;
                if (i < x.Length) int.TryParse(x[i], out p);
                if (i < y.Length) int.TryParse(y[i], out q);
                if (p != q) return p.CompareTo(q);
            }
            return 0;
        }

        private static void StartProcess(string uri)
        {
            try
            {
                // The URI is passed as the command-line argument to iexplore.exe. Any start
                // failure propagates to the caller.
                ProcessStartInfo pri = new ProcessStartInfo("iexplore.exe", uri);
                Process.Start(pri);
            }
            finally { }
        }

        public void Dispose()
        {
            // The class holds no handles, so disposing only stops the finalizer from running.
            GC.SuppressFinalize(this);
        }
    }
}
