// Stand-in for the maker's client-server data library (Obrabex.Sdx.ClientServer.CommonData): the
// classification policy and the DEM policy engine, which picks the delivery mechanisms that fit a
// package.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Obrabex.Common.Crypto;
using Obrabex.Sdx.ClientServer.CommonData.Common;
using Obrabex.Sdx.Container;
using Obrabex.Sdx.Project;

namespace Obrabex.Sdx.ClientServer.CommonData.ClientPolicies
{
    public enum DEMApplication
    {
        FileTransfer,
        /// <summary>Use from the e-mail client.</summary>
        Explicit,
        Download,
        PocketThis,
    }

    [Flags]
    public enum DEMHashAlgorithms
    {
        None = 0,
        SHA1 = 1,
        SHA256 = 2,
    }

    [Flags]
    public enum EnvironmentFlags
    {
        None = 0,
        EmailClient = 1,
        Burner = 2,
        ZipBurner = 4,
    }

    public class SecurityLabel
    {
        [XmlAttribute] public string Id;
        [XmlAttribute] public string Name;
        [XmlAttribute] public bool ShowInEmailClient;
        [XmlAttribute] public bool ShowInPackager;
    }

    public class ClassificationPolicy
    {
        public string DefaultEmailLabelId;
        public string DefaultLabelId;
        public List<SecurityLabel> Labels = new List<SecurityLabel>();
    }

    [XmlInclude(typeof(EmailAttachment_DEMConfiguration)), XmlInclude(typeof(PlainTextEmail_DEMConfiguration)),
     XmlInclude(typeof(ServerUpload_DEMConfiguration)), XmlInclude(typeof(EncryptedCD_DEMConfiguration))]
    public class DEMConfiguration
    {
    }

    public class EmailAttachment_DEMConfiguration : DEMConfiguration
    {
    }

    public class PlainTextEmail_DEMConfiguration : DEMConfiguration
    {
    }

    /// <summary>
    /// An upload to a server; without an UploadLocation the user chooses one of the policy's.
    /// </summary>
    public class ServerUpload_DEMConfiguration : DEMConfiguration
    {
        public UploadLocation UploadLocation;
    }

    public class EncryptedCD_DEMConfiguration : DEMConfiguration
    {
        public SectorEncryptionAlgorithm[] Algorithms;
    }

    /// <summary>
    /// Offline access: how many days a package may be opened without the server.
    /// </summary>
    public class OfflineAccess
    {
        [XmlAttribute] public int Days;
    }

    [XmlInclude(typeof(LocalUploadLocation))]
    public class DataExchangeMechanism
    {
        [XmlAttribute] public string Name;
        public string Description;
        /// <summary>The applications it serves; none means all.</summary>
        public List<DEMApplication> Applications = new List<DEMApplication>();
        /// <summary>What the machine must have for it.</summary>
        public EnvironmentFlags RequiredFlags;
        /// <summary>The labels it may carry; none means all.</summary>
        public List<string> SecurityLabels = new List<string>();
        /// <summary>The largest package in bytes.</summary>
        public long MaxContainerLength;
        public bool AllowRestrictions;
        public DEMHashAlgorithms HashAlgorithms;
        public OfflineAccess Offline;
        public DEMConfiguration Configuration;
        public object Tag;
        public DEMText Text = new DEMText();
    }

    /// <summary>
    /// A score from which the policy gives a package a label: a content classification.
    /// </summary>
    public class ScoreLabel
    {
        [XmlAttribute] public int MinimumScore;
        [XmlAttribute] public string SecurityLabelId;
    }

    public class ScoreOptions
    {
        public bool UploadScores;
    }

    public class DEMText
    {
        public string SubjectTemplate;
        public string Text;
        public string TextHtml;
        public string AddBcc;

        public bool ContainsSHA1Guid
        {
            get { return new[] { SubjectTemplate, Text, TextHtml }.Any(t => t != null && t.Contains("{SHA1GUID}")); }
        }

        /// <summary>
        /// A GUID made from the first 16 bytes of a SHA-1 hash.
        /// </summary>
        public static string ToSHA1Guid(byte[] hash)
        {
            var bytes = new byte[16];
            Array.Copy(hash, bytes, 16);
            return new Guid(bytes).ToString();
        }
    }

    public interface IMatchEngine
    {
        /// <summary>How often the terms occur in the content.</summary>
        int CountMatches(Stream content, IList<string> terms);
    }

    public interface IScoreCalculator
    {
        int GetScore(IFileNode file);
    }

    public class ActiveDEMInfo
    {
        public string SecurityLabelId;
        public List<DataExchangeMechanism> Mechanisms = new List<DataExchangeMechanism>();
    }

    public class DEMSelectionParameters
    {
        public delegate string GetOriginalLocationCallback(INode node);

        public SdxContainer Container { get; set; }
        public DEMApplication Application { get; set; }
        public EnvironmentFlags EnvironmentFlags { get; set; }
        public string SecurityLabelId { get; set; }
        public bool HasRestrictions { get; set; }
        public string Subject { get; set; }
        public string EmailBody { get; set; }
        public string[] Recipients { get; set; }
        public long Size { get; set; }
        public GetOriginalLocationCallback GetOriginalLocation { get; set; }
        public IScoreCalculator ScoreCalculator { get; set; }
    }

    public class DEMPolicy
    {
        public List<DataExchangeMechanism> Mechanisms = new List<DataExchangeMechanism>();
        /// <summary>The terms that the match engines look for.</summary>
        public List<string> Terms = new List<string>();
        public List<ScoreLabel> ScoreLabels = new List<ScoreLabel>();
        /// <summary>The servers that a user may choose to upload to.</summary>
        public List<UploadLocation> UploadLocations = new List<UploadLocation>();
        public ScoreOptions ScoreOptions = new ScoreOptions();

        /// <summary>
        /// A calculator that scores a file by the policy's terms, or null when the policy has none.
        /// </summary>
        public IScoreCalculator CreateScoreCalculator(IMatchEngine[] engines)
        {
            return Terms.Count == 0 ? null : new ScoreCalculator(engines, Terms);
        }

        /// <summary>
        /// The mechanisms that fit the parameters. The files are scored first; the highest score
        /// that the policy maps to a label gives the package that label.
        /// </summary>
        public ActiveDEMInfo GetActive(DEMSelectionParameters parameters)
        {
            string labelId = parameters.SecurityLabelId;
            if (parameters.ScoreCalculator != null)
            {
                int score = parameters.Container.Files.Sum(f => parameters.ScoreCalculator.GetScore(f));
                var rule = ScoreLabels.Where(r => score >= r.MinimumScore).OrderByDescending(r => r.MinimumScore).FirstOrDefault();
                if (rule != null)
                {
                    labelId = rule.SecurityLabelId;
                }
            }

            var active = new ActiveDEMInfo { SecurityLabelId = labelId };
            active.Mechanisms.AddRange(Mechanisms.Where(m =>
                (m.Applications.Count == 0 || m.Applications.Contains(parameters.Application))
                && (parameters.EnvironmentFlags & m.RequiredFlags) == m.RequiredFlags
                && (m.SecurityLabels.Count == 0 || m.SecurityLabels.Contains(labelId))
                && parameters.Size <= m.MaxContainerLength
                && (m.AllowRestrictions || !parameters.HasRestrictions)));
            return active;
        }

        public DEMText GetDEMText(DataExchangeMechanism mechanism, string securityLabelId)
        {
            return mechanism.Text;
        }

        private sealed class ScoreCalculator : IScoreCalculator
        {
            private readonly IMatchEngine[] _engines;
            private readonly List<string> _terms;

            public ScoreCalculator(IMatchEngine[] engines, List<string> terms)
            {
                _engines = engines;
                _terms = terms;
            }

            public int GetScore(IFileNode file)
            {
                int score = 0;
                foreach (var engine in _engines.Where(e => e != null))
                {
                    using (var content = File.OpenRead(SourceFileInfo.Load(file.Extra).SourceLocation))
                    {
                        score += engine.CountMatches(content, _terms);
                    }
                }
                return score;
            }
        }
    }
}
