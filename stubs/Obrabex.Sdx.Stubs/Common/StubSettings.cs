// Stand-in: the settings file that the stand-ins for the tray service, the burn service, the mail
// client and the upload server read in place of the real services. It is stubs/stubs.settings.xml,
// copied beside the assembly, or the file that OBRABEX_STUBS_SETTINGS names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Obrabex.Sdx.Burn;
using Obrabex.Sdx.ClientServer.CommonData.ClientPolicies;

namespace Obrabex.Sdx.Common
{
    [XmlRoot("StubSettings")]
    public class StubSettings
    {
        public const string PathVariable = "OBRABEX_STUBS_SETTINGS";

        private static StubSettings _current;
        private static string _currentPath;

        /// <summary>
        /// The signed-in user; none means nobody is signed in.
        /// </summary>
        public UserAccountInfo User;
        public string ServerName;
        public string BillingURL;
        /// <summary>Folder where the service connection records what it was sent.</summary>
        public string RecordFolder;
        /// <summary>Folder where the mail client writes new messages; none means no mail client.</summary>
        public string MailFolder;
        /// <summary>Files under this folder count as files on a network path.</summary>
        public string NetworkShare;
        public List<Recorder> Recorders = new List<Recorder>();
        public ClassificationPolicy ClassificationPolicy;
        public DEMPolicy DEMPolicy;

        /// <summary>
        /// The settings of the file in use, read again when the file named changes. The token {temp}
        /// in the file stands for this machine's temp folder.
        /// </summary>
        public static StubSettings Current
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(PathVariable);
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Path.GetDirectoryName(typeof(StubSettings).Assembly.Location), "stubs.settings.xml");
                }
                if (_current == null || _currentPath != path)
                {
                    string text = File.ReadAllText(path).Replace("{temp}", Path.GetTempPath());
                    _current = (StubSettings)new XmlSerializer(typeof(StubSettings)).Deserialize(new StringReader(text));
                    _currentPath = path;
                }
                return _current;
            }
        }
    }
}
