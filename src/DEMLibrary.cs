using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Net.NetworkInformation;

using Obrabex.Sdx.Common;
using Obrabex.Sdx.Container;
using Obrabex.Sdx.Project;
using Obrabex.Sdx.ClientServer.CommonData;
using Obrabex.Sdx.ClientServer.CommonData.ClientPolicies;
using Obrabex.Sdx.ClientServer.CSLib.logging;
using Obrabex.Version;

namespace Obrabex.Sdx.DemLibrary
{
    /// <summary>
    /// This class encapsulates the logic required to work out which DEM mechanism needs
    /// to be applied to a given project. The purpose of this class is to decide which
    /// DEM mechanism should be applied to the project and the requirements of the DEM mechanism.
    /// This class is designed to be invoked in a client/server scenario and can cope with the
    /// output of the policy engine changing during the resolution process. The requirements are
    /// expressed as environment flags that give constraints / restrictions to govern the parameters of
    /// the DemMechanism e.g. writing to a CD/DVD.
    /// </summary>
    /// <remarks>
    /// This class attempts to give an asynchronous solution to running the DEM policy engine, but in reality
    /// this will not work asynchronously as the current implementation of the Xml Schema validation (used by the SDXProject class)
    /// modifies the parent document. Therefore this object must be invoked before the project resolution takes place.
    /// </remarks>
    /// 
    public class ActiveDemResolver : IActiveDemResolver
    {
        #region ScoreCalculatorWrapper

        /// <remarks>
        /// NB:
        /// This class must be updated if more members are added to IScoreCalculator
        /// Whilst all of the logic will be handled by the _internalCalculator following members 
        /// must be present in the wrapper object itself:
        /// AbortScore, Options, Reset, ScannedFiles, TotalFiles 
        /// must be present in the wrapper object itself
        /// </remarks>
        private class ScoreCalculatorWrapper : IScoreCalculator
        {
            private readonly IScoreCalculator _internalCalculator;
            private readonly AsyncOperation _asyncOperation;
            private readonly ScoreOptions _options;

            public event EventHandler<ScanFileEventArgs> ScanFile;

            /// <exception cref="ArgumentNullException"><paramref name="calculator"/> is <see langword="null"/>.</exception>
            /// <exception cref="ArgumentNullException"><paramref name="options"/> is <see langword="null"/>.</exception>
            public ScoreCalculatorWrapper(IScoreCalculator calculator, ScoreOptions options)
            {
                if (calculator == null)
                    throw new ArgumentNullException("calculator");
                if (options == null)
                    throw new ArgumentNullException("options");

                _internalCalculator = calculator;
                _options = options;
                // Captures the synchronization context current at construction, so ScanFile
                // notifications posted from the scanning threads run on the constructing thread
                // (the UI thread under Windows Forms) rather than on the thread doing the scan.
                _asyncOperation = AsyncOperationManager.CreateOperation(null); // calls to OperationStarted will be made from multiple threads created by the burner library
            }

            #region IScoreCalculator Members

            public int GetScore(IFileNode file)
            {
                // Checked before each file is scored, so setting Cancel stops a scan at the next
                // file by throwing OperationCanceledException out of the policy engine's scoring
                // loop, not in the middle of a file.
                if (Cancel)
                    throw new OperationCanceledException();
                       
                // Posted asynchronously before scoring starts, so subscribers hear about a file
                // while it is being scanned and the scanning thread never waits for the handler to
                // finish.
                _asyncOperation.Post(delegate { OnScanFile(new ScanFileEventArgs(file)); }, null);

                int score = _internalCalculator.GetScore(file);

                // serializes the score to the content provider (if required)
                if (_options.UploadScores)
                {
                    // The score is kept on the file's default stream as an unsigned value. A
                    // negative score would wrap, so -1 would be stored as 4294967295.
                    file.FindStream(null).Extra = (uint) score;
                }

                return score;
            }

            #endregion

            public bool Cancel { get; set; }

            private void OnScanFile(ScanFileEventArgs args)
            {
                if (ScanFile != null)
                    ScanFile(this, args);
            }
        }
        #endregion

        private SDXProject _project;
        private readonly ClassificationPolicy _classificationPolicy;
        private readonly DEMPolicy _demPolicy;

        private ContainerCopy _containerCopy;

        private readonly ScoreCalculatorWrapper _scoreCalculator;
        private ActiveDEMInfo _activeDems;
        private bool _isResolved;


        /// <summary>
        /// Event invoked when the score calculator is scanning a resource.
        /// </summary>
        public event EventHandler<ScanFileEventArgs> ScanFile;

        /// <exception cref="ArgumentNullException"><paramref name="demPolicy"/> is <see langword="null"/>.</exception>
        public ActiveDemResolver(DEMPolicy demPolicy, ClassificationPolicy classificationPolicy)
            : this(demPolicy, classificationPolicy, null)
        {
        }

        /// <param name="demPolicy">The policy that governs the DEM mechanisms used when resolving the project.</param>
        /// <param name="classificationPolicy">The policy used to validate or select a default policy.</param>
        /// <param name="project">The project that will be resolved, but may be null if less information is known.</param>
        /// <exception cref="ArgumentNullException"><paramref name="demPolicy"/> is <see langword="null"/>.</exception>
        public ActiveDemResolver(DEMPolicy demPolicy, ClassificationPolicy classificationPolicy, SDXProject project)
        {
            if (demPolicy == null)
            {
                throw new ArgumentNullException("demPolicy");
            }

            _classificationPolicy = classificationPolicy;
            _demPolicy = demPolicy;
            _project = project;
            // The match engine is loaded by name at run time. A missing assembly or type makes
            // this constructor throw, and if CreateInstance finds nothing, a null engine is passed
            // to the score calculator.
            var assembly = System.Reflection.Assembly.Load("Obrabex.Sdx.Dlp.Engines");
            var matchEngine = (IMatchEngine) assembly.CreateInstance("Obrabex.Sdx.Dlp.Engines.Tika.TikaMatchEngine");
            var calculator = DemPolicy.CreateScoreCalculator(new []{matchEngine});
           
            // The policy may return no calculator. In that case ScoreCalculator stays null, Cancel
            // does nothing, and UserCancelled stays false.
            if (calculator != null)
            {
                _scoreCalculator = new ScoreCalculatorWrapper(calculator, DemPolicy.ScoreOptions);
                // Relays the wrapper's events through this resolver, so callers can subscribe here
                // without reaching into the calculator.
                _scoreCalculator.ScanFile += CalculatorScanFile;
            }
        }

        void CalculatorScanFile(object sender, ScanFileEventArgs e)
        {
            OnScanFile(e);
        }

        /// <summary>
        /// Invoke the resolution of the active DEM.
        /// </summary>
        /// <exception cref="ApplicationException">Thrown if the active DEM cannot be resolved.</exception>
        public void Resolve()
        {
            // Resolution runs only once per instance. Reset must be called before a second Resolve
            // will query the policy engine again.
            if (!_isResolved)
            {
                _activeDems = GetActiveDemInfo();
                _isResolved = true;
            }
        }

        /// <summary>
        /// Resets the state of the class to its initial state.
        /// </summary>
        public void Reset()
        {
            _activeDems = null;
            _isResolved = false;
            if (_scoreCalculator != null)
                _scoreCalculator.Cancel = false;
        }

        /// <summary>
        /// Cancels any asynchronous operations that are currently executing.
        /// </summary>
        public void Cancel()
        {
            if (_scoreCalculator != null)
                _scoreCalculator.Cancel = true;
        }

        private string GetOriginalLocationCallback(INode node)
        {
            // Relies on the project node carrying the same NodeId as the node in the copied
            // container that the policy engine passes back. If a file node has no source
            // information, this returns null.
            IFileNode fileNode = _project.FindNode(node.NodeId).ToFile();
            SourceFileInfo fi = SourceFileInfo.Load(fileNode.Extra);
            return fi == null ? null : fi.SourceLocation;
        }


        /// <summary>
        /// Updates the container.  This method needs to be called after e.g. the SDX file has
        /// been changed after resolution so that the DEM (e.g. for text expansion) is correct.
        /// </summary>
        public void UpdateContainer()
        {
            // Takes a fresh deep copy, so project edits made after Resolve reach ContainerCopy.
            // The ActiveDEMInfo that was already resolved is left unchanged.
            _containerCopy = _project.CopyContainer(true,true);
        }

        /// <summary>
        /// Resolves the DEM policy using the given project and return an ActiveDEMInfo object describing the active policy.
        /// </summary>
        /// <remarks>
        /// This method also updates the appropriate element of the Project.info structure so that DEM may access the appropriate
        /// security label information.
        /// </remarks>
        /// <returns>The complete ActiveDEMInfo, throws an ApplicationException if no active DEM can be determined</returns>
        private ActiveDEMInfo GetActiveDemInfo()
        {
            //  need deep copy, because this is the item that we modify!!
	        _containerCopy = _project.CopyContainer(true,true);

            // The container copy must be taken first, because the selection parameters use it and
            // assert that it is not null.
            DEMSelectionParameters selParams = GetDemSelectionParameters();

            // A default label is applied only when the project has none. A label the user has
            // already chosen is never replaced here.
            if (ClassificationPolicy != null && string.IsNullOrEmpty(selParams.SecurityLabelId))
            {
                SecurityLabel defaultLabel = GetDefaultSecurityLabel();
                if (defaultLabel != null && AutoSelectDefaultLabel)
                {
                    selParams.SecurityLabelId = defaultLabel.Id;
                    // The label is written to the project as well as to the parameters, so the
                    // project info matches what the policy engine was asked to use.
                    _project.Info.Properties.SecurityLabelId = defaultLabel.Id;
                    _project.Info.Properties.SecurityLabelName = defaultLabel.Name;
                }
            }

            Trace.WriteLine(@"[ActiveDemResolver::GetActiveDemInfo] Calling DEM Policy engine");
            Stopwatch sw = Stopwatch.StartNew();
            ActiveDEMInfo activeDemInfo = DemPolicy.GetActive(selParams);
            Trace.WriteLine(@"[ActiveDemResolver::GetActiveDemInfo] DEM Engine call complete took " + sw.Elapsed);

            // Did the policy engine change the sec label? - this will happen if a DEM mech is the result of a content level classification
            if (activeDemInfo.SecurityLabelId != null && !activeDemInfo.SecurityLabelId.Equals(selParams.SecurityLabelId))
            {
                var newLabel = GetSecurityLabel(activeDemInfo.SecurityLabelId);
                if (newLabel != null)
                {
                    Trace.WriteLine(
                        string.Format("[ActiveDemResolver::GetActiveDemInfo] Policy engine has changed the security label {0}",
                                      newLabel.Id));
                    _project.Info.Properties.SecurityLabelId = newLabel.Id;
                    _project.Info.Properties.SecurityLabelName = newLabel.Name;
                }
            }
            return activeDemInfo;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        private SecurityLabel GetDefaultSecurityLabel()
        {
            // Explicit (email client) use and packager use each have their own configured default
            // label.
            var idforDemApp = DemApplication == DEMApplication.Explicit ? ClassificationPolicy.DefaultEmailLabelId : ClassificationPolicy.DefaultLabelId;
            if (!string.IsNullOrEmpty(idforDemApp))
            {
                return GetSecurityLabel(idforDemApp);
            }

          
                // if policy doesn't define a default label and there is just 1 label the we'll use it
            if (ClassificationPolicy.Labels.Count == 1)
            {
                if (DemApplication == DEMApplication.Explicit)
                {
                    if (!ClassificationPolicy.Labels[0].ShowInEmailClient)
                        return ClassificationPolicy.Labels[0];
                }
                else
                {
                    if (!ClassificationPolicy.Labels[0].ShowInPackager)
                        return ClassificationPolicy.Labels[0];
                }
            }
            return null;
        }

        private SecurityLabel GetSecurityLabel(string id)
        {
            return ClassificationPolicy.Labels.Find(delegate(SecurityLabel o)
            {
                // Ids are compared with case-sensitive ordinal equality. A label whose Id is null
                // would throw here.
                return o.Id.Equals(id);
            }
            );
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification="serviceRef must not be disposed before its service is used")]
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "Obrabex.Sdx.Common.TrayServiceFactory.CreateService")]
        private DEMSelectionParameters GetDemSelectionParameters()
        {
            Debug.Assert(_containerCopy != null);
            Debug.Assert(_project != null);

            DEMSelectionParameters param = new DEMSelectionParameters
                                          {
                                              Container = _containerCopy.Container,
                                              Application = DemApplication,
                                              EnvironmentFlags = 0,
                                              SecurityLabelId = _project.Info.Properties.SecurityLabelId,
                                              HasRestrictions = _project.NotBeforeUtc.HasValue || _project.NotAfterUtc.HasValue,
                                              Subject = (string.IsNullOrEmpty(Subject) ? _project.MediaLabel : Subject), // fall back to Media Label
                                              EmailBody = EmailBody,
                                              Recipients = _project.Recipients.GetPlainEmailList(),
                                              Size = _project.Size,
                                              GetOriginalLocation =
                                                  new DEMSelectionParameters.GetOriginalLocationCallback(
                                                      GetOriginalLocationCallback),
                                              ScoreCalculator = ScoreCalculator
                                          };

            // set flags depending on the environment
            if (DemApplication == DEMApplication.Explicit || HasEmailClient)
            {
                param.EnvironmentFlags |= EnvironmentFlags.EmailClient;
            }

            Stopwatch sw = Stopwatch.StartNew();
            // The burner check runs only for non-explicit use, so explicit use never gets the
            // Burner or ZipBurner flags.
            if (DemApplication != DEMApplication.Explicit)
            {
                Obrabex.Sdx.Burn.BurnClientServices burnServices = new Obrabex.Sdx.Burn.BurnClientServices();
                // If the service does not answer the ping, no burner flags are set and resolution
                // carries on.
                if (burnServices.Ping())
                {
                    if (burnServices.Service.HasBurner())
                        param.EnvironmentFlags |= EnvironmentFlags.Burner | EnvironmentFlags.ZipBurner;
                    else
                        Trace.WriteLine("Service Reports: No Optical Burners Found");
                }
                else
                {
                    Trace.WriteLine("Obrabex Switch Service appears to be NOT running");
                }
            }
            else
            {
                Trace.WriteLine(
                    string.Format("[ActiveDemResolver:GetDemSelectionParameters] Skipping burner check as invoked from {0}", DemApplication));
            }

            Trace.WriteLine(string.Format("[GetDemSelectionParameters] Get burners took {0}", sw.Elapsed));
            return param;
        }

        private void OnScanFile(ScanFileEventArgs args)
        {
            if (ScanFile != null)
                ScanFile(this, args);
        }

        #region Properties

        public DEMApplication DemApplication { get; set; }
        public string EmailBody { get; set; }

        public string Subject { get; set; }
        public bool HasEmailClient { get; set; }

        /// <summary>
        /// Gets the ScoreCalculator that will be invoked by the underlying DEM policies.  It is necessary to access this object in order to subscribe to the ScanFile event or to cancel the operation.
        /// </summary>
        public IScoreCalculator ScoreCalculator
        {
            get { return _scoreCalculator; }
        }

        /// <summary>
        /// Gets the ContainerCopy used in resolving the Active DEM.
        /// Note: This data is valid only after the Resolve method has been invoked.
        /// </summary>
        /// 
        public ContainerCopy ContainerCopy
        {
            get { return _containerCopy; }
        }

        /// <summary>
        /// Get the ActiveDEMInfo object returned from the DEM policy engine.
        /// Note: This data is valid only after the Resolve method has been invoked.
        /// </summary>
        public ActiveDEMInfo ActiveDEMInfo
        {
            get { return _activeDems; }
        }

        /// <summary>
        /// A value indicating whether or not Resolve has been called for this instance. 
        /// if the Reset method is invoked this property will return false (and
        /// any result objects will be destroyed).
        /// </summary>
        public bool IsResolved
        {
            get { return _isResolved; }
        }

        public bool UserCancelled
        {
            get { return _scoreCalculator != null && _scoreCalculator.Cancel; }
        }

        public bool AutoSelectDefaultLabel
        {
            get { return _autoSelectDefaultLabel; }
            set { _autoSelectDefaultLabel = value; }
        }

        private ClassificationPolicy ClassificationPolicy
        {
            get { return _classificationPolicy; }
        }

        public SDXProject Project
        {
            get { return _project; }
            set { _project = value; }
        }

        private DEMPolicy DemPolicy
        {
            get { return _demPolicy; }
        }

        /// <summary>
        /// Defaults to true, so a default label is chosen automatically unless a caller turns this
        /// off.
        /// </summary>
        private bool _autoSelectDefaultLabel = true;
        #endregion
    }

    public class ScanFileEventArgs : EventArgs
    {
        private readonly IFileNode _fileNode;

        /// <exception cref="ArgumentNullException"><paramref name="node"/> is <see langword="null"/>.</exception>
        public ScanFileEventArgs(IFileNode node)
        {
            if (node == null)
                throw new ArgumentNullException("node");

            _fileNode = node;
        }

        public IFileNode FileNode
        {
            get { return _fileNode; }
        }
    }


    public class DemTextParameters
    {
        public string Subject;
        public string HtmlMessage;
        public string PlainTextMessage;
        public string Bcc;
    }


    [SuppressMessage("Microsoft.Design", "CA1052:StaticHolderTypesShouldBeSealed")]
    public class DemUtilities
    {
        /// <summary>
        /// Retrieves the subject and message text that should be used for email messages.
        /// </summary>
        public static DemTextParameters GetDemText(SDXProject project, DEMPolicy policy)
        {
            DEMText demText = policy.GetDEMText(project.DemMechanism, project.Info.Properties.SecurityLabelId);

            TemplateExpander expander = new TemplateExpander();
            expander["DOWNLOADURL"] = project.MediaInfo.Properties.DownloadUrl;
            expander["DESCRIPTION"] = project.Description;
            expander["LABEL"] = project.MediaLabel;
            // The "N" format gives 32 hex digits with no hyphens.
            expander["MEDIAID"] = project.Id.ToString("N");

            // used for web package last host information stamped on package
            ITrayServices sysTray = TrayServiceFactory.CreateService();
            // The sender fields are filled only for a signed-in user. Otherwise these tokens are
            // left unset in the expander.
            if (sysTray != null && sysTray.Session.IsUserSignedIn() && sysTray.UserAccountInfo != null)
            {
                expander["FROM.DISPLAYNAME"] = sysTray.UserAccountInfo.DisplayName;
                expander["FROM.FIRSTNAME"] = sysTray.UserAccountInfo.GivenName;
                expander["FROM.LASTNAME"] = sysTray.UserAccountInfo.Surname;
                expander["FROM.SWITCHID"] = sysTray.UserAccountInfo.UserPrincipalName;
            }

            if (demText.ContainsSHA1Guid)
            {
                Obrabex.Sdx.ClientServer.CSLib.cp.v1.HashInfo hash = null;

                if (project.MediaInfo.Contents.HashInfo != null)
                {
                    hash = Array.Find(project.MediaInfo.Contents.HashInfo, delegate(Obrabex.Sdx.ClientServer.CSLib.cp.v1.HashInfo h) { return h.Algorithm == DEMHashAlgorithms.SHA1; });
                }

                // if claiming not to have a hash force one...
                if (hash == null)
                {
                    Obrabex.Sdx.ClientServer.CSLib.cp.v1.MediaContents mediaContents = new Obrabex.Sdx.ClientServer.CSLib.cp.v1.MediaContents();
                    
                    using (System.IO.FileStream fs = System.IO.File.OpenRead(project.ContainerSettings.FileName))
                    {
                        mediaContents.CalculateHashes(fs, DEMHashAlgorithms.SHA1, null);
                    }

                    // Assumes CalculateHashes adds exactly the one requested algorithm, so the
                    // first entry is the SHA-1.
                    hash = mediaContents.HashInfo[0]; 
                }

                expander["SHA1GUID"] = DEMText.ToSHA1Guid(hash.Value);
            }

            string bcc = null;
            // An empty AddBcc is treated as null, so callers only need to check Bcc for null.
            if (!String.IsNullOrEmpty(demText.AddBcc))
            {
                bcc = demText.AddBcc;
            }

            string subject = expander.Expand(demText.SubjectTemplate);
            string text = expander.Expand(demText.Text);
            // The HTML body goes through ExpandHtml, unlike the subject and plain text, which are
            // expanded as plain text.
            string textHtml = expander.ExpandHtml(demText.TextHtml);
            return new DemTextParameters { Subject = subject, HtmlMessage = textHtml, PlainTextMessage = text, Bcc = bcc };
        }
    }
}
