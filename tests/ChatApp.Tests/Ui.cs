using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace ChatApp.Tests
{
    /// <summary>Drives the client's windows as a user does: finds controls, answers windows as they open, waits.</summary>
    public static class Ui
    {
        static bool isolated;

        /// <summary>
        /// Keeps the client's saved settings and the machine part of Mono's registry in a folder of the test run's own
        /// (Mono reads both places when first used; the home folder it keeps from the start, so the first start's
        /// per-user registry entry goes to the user's ~/.mono/registry as when the program runs).
        /// </summary>
        public static void Isolate()
        {
            if (isolated) return;
            isolated = true;
            string home = Path.Combine(Path.GetTempPath(), "chat-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(home, "share"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(home, "registry"));
        }

        /// <summary>
        /// The client's settings (ChatApp.Properties.Settings.Default), as its config file would give them. Under Mono a
        /// process without an entry assembly (the test host) reads no application settings from a config file.
        /// </summary>
        public static System.Configuration.ApplicationSettingsBase Settings
        {
            get { return (System.Configuration.ApplicationSettingsBase)typeof(AppController).Assembly.GetType("ChatApp.Properties.Settings").GetProperty("Default").GetValue(null); }
        }

        /// <summary>Runs the windows' events until done or the time is up; returns done.</summary>
        public static bool Pump(Func<bool> done, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            bool ok;
            while (!(ok = done()) && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return ok;
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>Acts once on the first open window of type T (that which picks), as a user answering it; disposing the timer gives up.</summary>
        public static System.Windows.Forms.Timer WhenShown<T>(Action<T> act, Func<T, bool> which = null) where T : Form
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += delegate
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (which == null || which(f)));
                if (form == null) return;
                timer.Stop();
                act(form);
            };
            timer.Start();
            return timer;
        }

        /// <summary>The client's message boxes, answered with their first button (OK, Yes) as they open, until disposed.</summary>
        public sealed class Boxes : List<string>, IDisposable
        {
            readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };

            public Boxes()
            {
                timer.Tick += delegate
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Name == "TKMessageBox" && f.Visible).ToList())
                    {
                        Add(box.Controls.OfType<Label>().Single().Text);
                        ((Button)box.AcceptButton).PerformClick();
                        box.Close();
                    }
                };
                timer.Start();
            }

            public void Dispose()
            {
                timer.Dispose();
            }
        }

        /// <summary>Types into a box as a user does: clicks into it (its Enter handler clears a hint), then the text.</summary>
        public static void Type(TextBox box, string text)
        {
            box.Focus();
            box.Text = text;
        }

        /// <summary>Presses Enter in a box: the key press the box raises for it.</summary>
        public static void PressEnter(TextBox box)
        {
            typeof(Control).GetMethod("OnKeyPress", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(box, new object[] { new KeyPressEventArgs('\r') });
        }

        /// <summary>Clicks a tool bar button of a window, found by its name.</summary>
        public static void ClickTool(Form form, string name)
        {
            Controls(form).OfType<ToolStrip>().SelectMany(t => t.Items.Cast<ToolStripItem>()).Single(i => i.Name == name).PerformClick();
        }

        /// <summary>Picks an item of a drop-down list as a user does: the selection, then the commit the list raises for it.</summary>
        public static void Choose(ComboBox list, object item)
        {
            list.SelectedItem = item;
            typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(list, new object[] { EventArgs.Empty });
        }

        public static IEnumerable<Control> Controls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in Controls(c))
                    yield return d;
            }
        }

        public static void ClickMenu(ToolStrip menu, string text)
        {
            foreach (ToolStripItem item in menu.Items)
            {
                if (item.Text == text) { item.PerformClick(); return; }
                ToolStripDropDownItem drop = item as ToolStripDropDownItem;
                if (drop != null && drop.DropDownItems.Cast<ToolStripItem>().Any(i => i.Text == text))
                {
                    drop.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == text).PerformClick();
                    return;
                }
            }
            throw new ArgumentException("No menu item " + text);
        }
    }
}
