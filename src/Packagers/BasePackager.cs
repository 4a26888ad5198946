/*
 * Shared base for packagers. It holds the project and DEM resolver given at construction and lets
 * subclasses raise progress and stamp the project with a new media identity. A subclass's Create
 * calls GenerateKeyIdentifier first, because that call fills _keyIdentifier and Project.Info.Id
 * for the later steps.
 */
namespace Obrabex.Sdx.DemLibrary.Packagers
{
    using System;

    using Obrabex.Sdx.Common;
    using Obrabex.Sdx.Project;
    using Obrabex.Sdx.ClientServer.CSLib;
    using Obrabex.Sdx.ClientServer.CSLib.cp.v1;

    internal abstract class BasePackager : IDisposable
    {
        #region Data Members

        /// <summary>
        /// Null until GenerateKeyIdentifier runs; subclasses read it afterwards, for example to
        /// build their key source.
        /// </summary>
        protected KeyIdentifier _keyIdentifier;
        protected SDXProject _project;
        #endregion
        #region Constructors

        protected BasePackager ( SDXProject project, IActiveDemResolver demResolver )
        {
            _project = project;
            DemResolver = demResolver;
        }
        #endregion
        #region Properties

        /// <summary>
        ///  Gets any exception thrown by the packager when in an error state
        /// </summary>
        public Exception Error { get; protected set; }

        public SDXProject Project
        {
            get
            {
                return _project;
            }
        }

        public IActiveDemResolver DemResolver { get; private set; }
        #endregion
        #region Methods

        public abstract void Create ();

        public event EventHandler<ProgressEventArgs> ReportProgress;

        /// <summary>
        /// Builds a fresh identifier of the given type and writes a new MediaId onto the project.
        /// The MediaId combines the identifier's ObjectId with the tray user's organization and the
        /// current authentication server.
        /// </summary>
        protected void GenerateKeyIdentifier ( KeyType type )
        {
            _keyIdentifier = new KeyIdentifier ( type );

            ITrayServices services = TrayServiceFactory.CreateService ();
            _project.Info.Id = new MediaId {
                MediaGuid = this._keyIdentifier.ObjectId,
                OrganizationId = services.UserAccountInfo.OrganizationId,
                ServerName = AuthServerProfile.Current.AuthenticationServer
            };
        }

        /// <summary>
        /// Does nothing when no handler is subscribed; otherwise handlers receive this packager as
        /// sender.
        /// </summary>
        protected void OnReportProgress ( ProgressEventArgs args )
        {
            if ( ReportProgress != null )
            {
                ReportProgress ( this, args );
            }
        }

        /// <summary>
        /// Empty hook for subclasses to release their own resources; Dispose calls it with true.
        /// </summary>
        protected virtual void Dispose ( bool disposing ) { }

        #endregion

        #region IDisposable

        public void Dispose ()
        {
            Dispose ( true );
            GC.SuppressFinalize ( this );
        }
        #endregion
    }
}
