/*
 * Checks Form1 as it comes up (its title, icon, update group and unseen detector window) and
 * checks that closing asks first. The assembly attribute runs tests one at a time, since every
 * class shares Ui's single UI thread, its Answered list and one registry store.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TCheckerLoader.Tests
{
    public class StartTests
    {
        [Fact]
        public void Form1ComesUpWithTitleGroupAndIcon()
        {
            Ui.Run(form =>
            {
                Version version = typeof(Form1).Assembly.GetName().Version;
                Assert.StartsWith("TTPLoader", form.Text);
                Assert.EndsWith(" " + version.Major + "." + version.Minor, form.Text);
                Assert.Equal(new Size(16, 16), form.Icon.Size);
                Assert.True(Ui.Field<GroupBox>(form, "grpBxUpdates").Visible);
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f.Visible && f.GetType().Name == "DetectorForm");
            });
        }

        [Fact]
        public void ClosingAsksAndNoKeepsTheFormOpen()
        {
            Ui.Run(form =>
            {
                Ui.Answer("Exit", DialogResult.No);
                form.Close();
                // Answering No to Exit cancels the close, so the form stays shown and undisposed.
                Assert.False(form.IsDisposed);
                Assert.True(form.Visible);

                Ui.Answer("Exit", DialogResult.Yes);
                form.Close();
                Assert.True(form.IsDisposed);
            });
        }
    }
}
