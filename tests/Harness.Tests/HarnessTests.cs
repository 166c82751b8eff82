using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.Trace;
using ServerTestHarness;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class HarnessTests
{
    static T Find<T>(Form f, string name) where T : Control => (T)f.Controls.Find(name, true)[0];

    // Clicks a button of the form; types input into any input box it opens and closes its message boxes, returning their text.
    static List<string> Click(Form f, string button, string input = null)
    {
        var shown = new List<string>();
        var timer = new System.Windows.Forms.Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
            {
                FieldInfo text = open.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (text != null) { shown.Add((string)text.GetValue(open)); open.Close(); }
                else if (open.Modal && open.AcceptButton != null)
                {
                    foreach (Control c in open.Controls) if (c is TextBox) c.Text = input;
                    open.AcceptButton.PerformClick();
                }
            }
        };
        timer.Start();
        Find<Button>(f, button).PerformClick();
        timer.Stop();
        return shown;
    }

    static Form1 OpenTypical()
    {
        var form = new Form1();
        form.Show();
        Find<RadioButton>(form, "radDrareTro").Checked = true;
        var addresses = Find<ComboBox>(form, "IPAddresses");
        addresses.SelectedIndex = addresses.Items.Count - 1;
        Find<TextBox>(form, "ClientPort").Text = "15222";
        return form;
    }

    [Fact]
    public void ReadTypicalConfigurationIsRefusedByTheExpiryCheckSoTheServerCannotStart()
    {
        using (Form1 form = OpenTypical())
        {
            Assert.Contains("localhost", Find<ListBox>(form, "ActiveDomains").SelectedItems.Cast<string>());

            List<string> shown = Click(form, "cmdStart");

            Assert.True(shown.Count == 1 && shown[0].StartsWith("System.ComponentModel.LicenseException"), string.Join("\n", shown));
            Assert.Equal(1, Servers.ReadServerByName("ServerTestHarness").Tables[0].Rows.Count);
            Assert.False(Find<Button>(form, "ButtonStart").Enabled);
            Assert.Empty(Click(form, "ButtonStart"));
            Assert.Equal("Server Control", Find<GroupBox>(form, "GroupBox1").Text);
        }
    }

    [Fact]
    public void AddDomainListsTheEnteredDomainAsTheOnlySelectedOne()
    {
        using (Form1 form = OpenTypical())
        {
            Click(form, "AddDomain", "example.test");

            Assert.Equal(new[] { "example.test" }, Find<ListBox>(form, "ActiveDomains").SelectedItems.Cast<string>());
            Assert.Contains("localhost", Find<ListBox>(form, "ActiveDomains").Items.Cast<string>());
        }
    }

    [Fact]
    public void ShowTraceOpensTheTraceWindowWithLiveMessages()
    {
        using (Form1 form = OpenTypical())
        {
            Click(form, "btnShowTrace");
            WTraceDisplay display = Application.OpenForms.OfType<WTraceDisplay>().Single();

            Click(form, "cmdStart");
            DateTime end = DateTime.Now.AddSeconds(5);
            while (display.Controls[0].Text.Length == 0 && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(10); }

            Assert.True(display.Visible);
            Assert.Contains("Reading Database Server: ServerTestHarness", display.Controls[0].Text);

            form.Close();
            Assert.True(display.IsDisposed);
        }
    }
}
