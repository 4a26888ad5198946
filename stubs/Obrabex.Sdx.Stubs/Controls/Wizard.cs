// Stand-in for the maker's wizard library (Obrabex.Sdx.Controls.Wizard): a work flow is a list of
// pages, tasks and actions that a WizardForm runs in order.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

namespace Obrabex.Sdx.Controls.Wizard
{
    /// <summary>
    /// The buttons the wizard shows at the bottom.
    /// </summary>
    [Flags]
    public enum WizardButtons
    {
        None = 0,
        Back = 1,
        Next = 2,
        Finish = 4,
        Cancel = 8
    }

    /// <summary>
    /// The steps that a WizardForm runs, in the order they were added to Elements.
    /// </summary>
    public class WorkFlow
    {
        private readonly List<WorkFlowElement> _elements = new List<WorkFlowElement>();

        public List<WorkFlowElement> Elements
        {
            get { return _elements; }
        }

        /// <summary>
        /// The wizard that runs this flow; null until a WizardForm is made for it.
        /// </summary>
        public WizardForm Wizard { get; internal set; }

        /// <summary>
        /// Called by the wizard when it loads, before the first element.
        /// </summary>
        protected virtual void OnLoaded(EventArgs args)
        {
        }

        /// <summary>
        /// Called when the flow is done. The base closes the wizard with DialogResult.OK.
        /// </summary>
        protected virtual void OnComplete(EventArgs args)
        {
            if (Wizard != null)
            {
                Wizard.DialogResult = DialogResult.OK;
                Wizard.Close();
            }
        }

        /// <summary>
        /// Called by the wizard when it has closed.
        /// </summary>
        protected virtual void OnUnloaded(EventArgs args)
        {
        }

        internal void RaiseLoaded()
        {
            OnLoaded(EventArgs.Empty);
        }

        internal void RaiseComplete()
        {
            OnComplete(EventArgs.Empty);
        }

        internal void RaiseUnloaded()
        {
            OnUnloaded(EventArgs.Empty);
        }
    }

    /// <summary>
    /// Common base of PageElement, TaskElement and ActionElement, the only kinds the wizard runs.
    /// </summary>
    public abstract class WorkFlowElement
    {
        internal WorkFlowElement()
        {
        }

        /// <summary>
        /// Raised before the element runs, with the element as sender; Cancel skips it.
        /// </summary>
        public event CancelEventHandler BeforeActive;

        /// <summary>
        /// Raised when the element is done.
        /// </summary>
        public event EventHandler Complete;

        /// <summary>
        /// Raises BeforeActive and tells whether the element is to run.
        /// </summary>
        internal bool RaiseBeforeActive()
        {
            var args = new CancelEventArgs();
            if (BeforeActive != null)
            {
                BeforeActive(this, args);
            }
            return !args.Cancel;
        }

        internal void RaiseComplete(EventArgs args)
        {
            if (Complete != null)
            {
                Complete(this, args);
            }
        }
    }

    /// <summary>
    /// Shows a page until the user leaves it by Next or Finish.
    /// </summary>
    public class PageElement : WorkFlowElement
    {
        private readonly WizardPage _page;

        public PageElement(WizardPage page)
        {
            _page = page;
        }

        public WizardPage Page
        {
            get { return _page; }
        }
    }

    /// <summary>
    /// Work that runs on a worker thread while its page is shown; the wizard moves on by itself when
    /// it has returned.
    /// </summary>
    public abstract class TaskElement : WorkFlowElement, IDisposable
    {
        /// <summary>
        /// The page shown while the task runs.
        /// </summary>
        public WizardPage Page { get; protected set; }

        /// <summary>
        /// True once the user has cancelled the task.
        /// </summary>
        public bool Cancelled { get; private set; }

        /// <summary>
        /// What RunTask threw, or null.
        /// </summary>
        public Exception Error { get; private set; }

        /// <summary>
        /// Raised on the UI thread before the task runs; Cancel skips the task.
        /// </summary>
        public event CancelEventHandler Starting;

        /// <summary>
        /// The work itself; runs on a worker thread.
        /// </summary>
        protected abstract void RunTask();

        /// <summary>
        /// Called on the UI thread before the task runs; the base raises Starting.
        /// </summary>
        protected virtual void OnStarting(CancelEventArgs args)
        {
            if (Starting != null)
            {
                Starting(this, args);
            }
        }

        /// <summary>
        /// Called when the user cancels the running task; the base marks it Cancelled unless
        /// args.Cancel is set. RunTask is expected to return soon after.
        /// </summary>
        protected virtual void OnCancel(WorkFlowElementCancelEventArgs args)
        {
            if (!args.Cancel)
            {
                Cancelled = true;
            }
        }

        /// <summary>
        /// Called on the UI thread when RunTask has returned or thrown; the base raises Complete.
        /// </summary>
        protected virtual void OnTaskComplete(EventArgs args)
        {
            RaiseComplete(args);
        }

        /// <summary>
        /// Hook for progress reports of a task; the base does nothing.
        /// </summary>
        protected virtual void OnProcessChanged(ProgressChangedEventArgs args)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Calls OnStarting and tells whether the task is to run.
        /// </summary>
        internal bool Start()
        {
            var args = new CancelEventArgs();
            OnStarting(args);
            return !args.Cancel;
        }

        /// <summary>
        /// Runs the task on a worker thread and then calls done on the UI thread of owner.
        /// </summary>
        internal void Run(Control owner, Action done)
        {
            var thread = new Thread(() =>
            {
                try
                {
                    RunTask();
                }
                catch (Exception ex)
                {
                    Error = ex;
                }
                owner.BeginInvoke(done);
            });
            thread.IsBackground = true;
            thread.Name = GetType().Name;
            thread.Start();
        }

        internal void Cancel()
        {
            OnCancel(new WorkFlowElementCancelEventArgs());
        }

        internal void Finish()
        {
            OnTaskComplete(EventArgs.Empty);
        }
    }

    /// <summary>
    /// A step without a page: the wizard calls OnDoAction and moves on at once.
    /// </summary>
    public class ActionElement : WorkFlowElement
    {
        /// <summary>
        /// Does the action; the base raises Complete.
        /// </summary>
        protected virtual void OnDoAction(EventArgs args)
        {
            RaiseComplete(args);
        }

        internal void DoAction()
        {
            OnDoAction(EventArgs.Empty);
        }
    }

    /// <summary>
    /// A page of the wizard; the wizard docks it between the header and the buttons.
    /// </summary>
    public class WizardPage : UserControl
    {
        /// <summary>
        /// The wizard showing the page; set when the page is first shown.
        /// </summary>
        public WizardForm Wizard { get; internal set; }

        /// <summary>
        /// Raised each time the page is shown.
        /// </summary>
        public event EventHandler PageActive;

        /// <summary>
        /// Raised before the wizard leaves the page by Next or Finish; Cancel keeps it shown.
        /// </summary>
        public event CancelEventHandler PageValidate;

        /// <summary>
        /// Called each time the page is shown; the base raises PageActive.
        /// </summary>
        protected virtual void OnPageActive(EventArgs args)
        {
            if (PageActive != null)
            {
                PageActive(this, args);
            }
        }

        internal void RaisePageActive()
        {
            OnPageActive(EventArgs.Empty);
        }

        /// <summary>
        /// Raises PageValidate and tells whether the page may be left.
        /// </summary>
        internal bool RaisePageValidate()
        {
            var args = new CancelEventArgs();
            if (PageValidate != null)
            {
                PageValidate(this, args);
            }
            return !args.Cancel;
        }
    }

    /// <summary>
    /// Passed to TaskElement.OnCancel; Cancel refuses the cancellation.
    /// </summary>
    public class WorkFlowElementCancelEventArgs : CancelEventArgs
    {
    }
}
