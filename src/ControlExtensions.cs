using System;
using System.Windows.Forms;

namespace Obrabex.Sdx.DemLibrary
{
    /// <summary>
    /// Lets an anonymous method be run on a control's UI thread with Invoke.
    /// </summary>
    internal static class ControlExtensions
    {
        public static void Invoke(this Control control, MethodInvoker method)
        {
            control.Invoke((Delegate)method);
        }
    }
}
