/*
 * Adds two tasks in this order: project validation, then fetching the active DEMs through the
 * given resolver. The validation Complete handler records whether the package is valid and whether
 * validation was cancelled. The Starting handler cancels the DEM task unless the package is valid.
 * On completion the DEMs are copied to ActiveDEMInfo only when the DEM task reports no error.
 */
using System;
using System.ComponentModel;
using Obrabex.Sdx.ClientServer.CommonData.ClientPolicies;
using Obrabex.Sdx.Controls.Wizard;
using Obrabex.Sdx.Project;
using Obrabex.Sdx.DemLibrary.Tasks;


namespace Obrabex.Sdx.DemLibrary.WorkFlows
{
    class PreDemSelectionWorkFlow : WorkFlow
    {
        readonly SDXProject _project;
        readonly ValidateProjectTask _validateProject;
        readonly GetActiveDemsTask _getDems;

        public bool Cancelled { get; set; }

        public bool IsPackageValid
        {
            get; set;
        }

    	public PreDemSelectionWorkFlow(SDXProject project, IActiveDemResolver demResolver)
        {
            // A null project fails before any task is built.
            if (project == null)
            {
                throw new ArgumentNullException("project");
            }
            _project = project;
            _validateProject = new ValidateProjectTask(_project);
            _getDems = new GetActiveDemsTask(_project, demResolver);
            // Handlers are hooked before the tasks are added.
            _validateProject.Complete += OnValidationComplete;
            _getDems.Starting += OnGetDemsStarting;

            Elements.Add(_validateProject);
            Elements.Add(_getDems);
        }
        
        void OnGetDemsStarting(object sender, CancelEventArgs e)
        {
            if (!IsPackageValid)
            {
                e.Cancel = true;
            }
        }

        void OnValidationComplete(object sender, EventArgs e)
        {
            ValidateProjectTask validate = sender as ValidateProjectTask;

            if (validate != null)
            {
                // Unknown matches no case, so both flags keep their values; IsPackageValid then
                // stays false and the DEM task is cancelled.
                switch (validate.Result)
                {
                    case ValidateResult.Succeeded:
                        IsPackageValid = true;
                        break;
                    case ValidateResult.Failed:
                        IsPackageValid = false;
                        break;
                    case ValidateResult.Cancelled:
                        Cancelled = true;
                        IsPackageValid = false;
                        break;
                }
            }
        }

        protected override void OnComplete(EventArgs args)
        {
            // On error ActiveDEMInfo keeps its earlier value, which is null if it was never set.
            if (_getDems.Error == null)
            {
                ActiveDEMInfo = _getDems.Dems;
            }
            base.OnComplete(args);
        }

        public ActiveDEMInfo ActiveDEMInfo { get; private set; }
    }
}
