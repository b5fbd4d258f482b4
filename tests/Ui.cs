using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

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

        /// <summary>
        /// The tests' UI thread: one for the whole run, because Mono's Windows Forms posts to the
        /// first thread that ran a form.
        /// </summary>
        static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();

        static Ui()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", RegistryFolder);
            Thread thread = new Thread(() =>
            {
                foreach (Action action in Work.GetConsumingEnumerable())
                    action();
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// Creates and shows Form1 as Program.Main does, runs the test body on the UI thread, then
        /// closes the form.
        /// </summary>
        public static void Run(Action<Form1> body)
        {
            Exception error = null;
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                Work.Add(() =>
                {
                    try
                    {
                        Answered.Clear();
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
                    done.Set();
                });
                done.WaitOne();
            }
            if (error != null)
                throw new Exception("on the UI thread", error);
        }

        /// <summary>
        /// Captions of the dialogs answered since the form came up.
        /// </summary>
        public static readonly List<string> Answered = new List<string>();

        /// <summary>
        /// Answers the next message box with this caption, as the user would.
        /// </summary>
        public static void Answer(string caption, DialogResult result)
        {
            When(caption, box => box.DialogResult = result);
        }

        /// <summary>
        /// Acts on the next modal dialog with this caption, as the user would. A dialog with
        /// another caption is aborted after a minute, so that the test fails instead of hanging.
        /// </summary>
        public static void When(string caption, Action<Form> act)
        {
            DateTime end = DateTime.Now.AddMinutes(1);
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += (sender, e) =>
            {
                foreach (Form box in Application.OpenForms)
                {
                    if (box.Modal && box.Text == caption)
                    {
                        timer.Dispose();
                        Answered.Add(caption);
                        act(box);
                        return;
                    }
                    if (box.Modal && DateTime.Now > end)
                    {
                        timer.Dispose();
                        box.DialogResult = DialogResult.Abort;
                        return;
                    }
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Takes every device out of usbser's list in the registry.
        /// </summary>
        public static void Unplug()
        {
            Registry.LocalMachine.DeleteSubKeyTree(@"SYSTEM\CurrentControlSet", false);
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
        /// The text of Form1's status strip, where the port and the upload's outcome are shown.
        /// </summary>
        public static string Status(Form1 form)
        {
            return Field<ToolStripStatusLabel>(form, "toolStripStatusLblTTPStatus").Text;
        }

        /// <summary>
        /// Reads a private field, such as one of Form1's controls.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            Type type = owner.GetType();
            while (type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic) == null)
                type = type.BaseType;
            return (T)type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }
    }
}
