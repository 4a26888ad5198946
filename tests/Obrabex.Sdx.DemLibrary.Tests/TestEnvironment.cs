using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Obrabex.Sdx.ClientServer.CSLib.cp.v1;
using Obrabex.Sdx.Common;
using Obrabex.Sdx.Project;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Obrabex.Sdx.DemLibrary.Tests
{
    /// <summary>
    /// Gives a test its own copy of the stubs settings, whose folders all lie in a folder of the
    /// test's own.
    /// </summary>
    internal sealed class TestEnvironment : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "dem-tests", Guid.NewGuid().ToString("N")) + "/";

        public TestEnvironment()
        {
            // Under Mono the first control made in the process fixes the thread that Windows Forms
            // posts to; the UI thread of User must make it, before a test makes a task's page.
            RuntimeHelpers.RunClassConstructor(typeof(User).TypeHandle);
            // The resolver starts an async operation that it never completes; xunit's context would
            // wait for it at the end of the test.
            SynchronizationContext.SetSynchronizationContext(null);
            Directory.CreateDirectory(Folder);
            string settings = File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(TestEnvironment).Assembly.Location), "stubs.settings.xml"));
            File.WriteAllText(Folder + "settings.xml", settings.Replace("{temp}obrabex-stubs/", Folder));
            Environment.SetEnvironmentVariable(StubSettings.PathVariable, Folder + "settings.xml");
            TraySession.Billing = new BillingInfo { BillingLevel = BillingLevel.Prepaid, CurrencyCode = "CCC" };
        }

        public StubSettings Settings
        {
            get { return StubSettings.Current; }
        }

        /// <summary>
        /// Keeps only the named mechanisms in the policy.
        /// </summary>
        public void Offer(params string[] mechanisms)
        {
            Settings.DEMPolicy.Mechanisms.RemoveAll(m => !mechanisms.Contains(m.Name));
        }

        /// <summary>
        /// A project of files with the texts given, named a.txt, b.txt and so on.
        /// </summary>
        public SDXProject Project(params string[] texts)
        {
            var project = new SDXProject { MediaLabel = "Quarterly report", ProjectLabel = "Quarterly report" };
            for (int i = 0; i < texts.Length; i++)
            {
                string name = (char)('a' + i) + ".txt";
                Directory.CreateDirectory(Folder + "files");
                File.WriteAllText(Folder + "files/" + name, texts[i]);
                project.AddFile(Folder + "files/" + name, name);
            }
            return project;
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(StubSettings.PathVariable, null);
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// Plays the user on the wizards and dialogs that a call opens: presses the buttons named, in
    /// turn, as soon as one is there, and otherwise Next or Finish. The texts of each page that it
    /// finishes, and of each message box, are kept in Seen. Every call runs on the same UI thread, as
    /// in the desktop client.
    /// </summary>
    internal static class User
    {
        public static readonly List<string> Seen = new List<string>();
        private static readonly Control UiThread = StartUiThread();

        private static Control StartUiThread()
        {
            Control control = null;
            var ready = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                // Made on this thread, so that Windows Forms posts to this thread.
                control = new Control();
                control.CreateControl();
                ready.Set();
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
            return control;
        }

        public static T Run<T>(Func<T> start, params string[] presses)
        {
            var toPress = new Queue<string>(presses);
            T result = default(T);
            Exception error = null;
            var done = new ManualResetEvent(false);
            Seen.Clear();
            UiThread.BeginInvoke(new Action(() =>
            {
                var timer = new System.Windows.Forms.Timer { Interval = 150 };
                timer.Tick += (o, e) => Act(toPress);
                timer.Start();
                try
                {
                    result = start();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                timer.Dispose();
                done.Set();
            }));
            Assert.True(done.WaitOne(TimeSpan.FromMinutes(2)), "the wizard did not end");
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        public static IEnumerable<Control> All(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        private static void Act(Queue<string> toPress)
        {
            var form = Application.OpenForms.Cast<Form>().LastOrDefault();
            if (form == null)
                return;
            var buttons = All(form).OfType<Button>().Where(b => b.Visible && b.Enabled).ToList();
            var button = toPress.Count > 0 ? buttons.FirstOrDefault(b => b.Text == toPress.Peek()) : null;
            if (button != null)
                toPress.Dequeue();
            else
                button = buttons.FirstOrDefault(b => b.Text == "&Next >" || b.Text == "&Finish");
            if (button == null)
                return;
            if (button.Text == "&Finish")
                Seen.AddRange(All(form).Select(c => c.Text));
            // Mono's message box paints its text itself.
            var message = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            if (message != null)
                Seen.Add((string)message.GetValue(form));
            button.PerformClick();
        }
    }
}
