using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace TCheckerLoader.Tests
{
    /// <summary>
    /// Runs the program's Form1 on a UI thread of its own and plays the user's part: it answers
    /// message boxes and reads the form's controls.
    /// </summary>
    static class Ui
    {
        /// <summary>
        /// Mono's registry store for this test run; Mono reads MONO_REGISTRY_PATH once, at its
        /// first use of the registry.
        /// </summary>
        public static readonly string RegistryFolder =
            Path.Combine(Path.GetTempPath(), "ttploader-tests-" + Guid.NewGuid().ToString("N"));

        static Ui()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", RegistryFolder);
        }

        /// <summary>
        /// Creates and shows Form1 as Program.Main does, runs the test body on its thread, then
        /// closes the form.
        /// </summary>
        public static void Run(Action<Form1> body)
        {
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    Form1 form = new Form1();
                    form.Show();
                    Application.DoEvents();
                    try
                    {
                        body(form);
                    }
                    finally
                    {
                        if (!form.IsDisposed)
                        {
                            Answer("Exit", DialogResult.Yes);
                            form.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
                throw new Exception("on the UI thread", error);
        }

        /// <summary>
        /// Answers the next message box with this caption, as the user would. A box with another
        /// caption is aborted after a minute, so that the test fails instead of hanging.
        /// </summary>
        public static void Answer(string caption, DialogResult result)
        {
            DateTime end = DateTime.Now.AddMinutes(1);
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += (sender, e) =>
            {
                foreach (Form box in Application.OpenForms)
                {
                    if (box.Modal && (box.Text == caption || DateTime.Now > end))
                    {
                        timer.Dispose();
                        box.DialogResult = box.Text == caption ? result : DialogResult.Abort;
                        return;
                    }
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Keeps the UI thread running until the condition holds; false once the time is up.
        /// </summary>
        public static bool WaitUntil(Func<bool> condition, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        /// <summary>
        /// Reads a private field, such as one of Form1's controls.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(owner);
        }
    }
}
