using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace AdminClient.Tests
{
    /// <summary>The message boxes that come up while a user action runs, answered as the user would answer them.</summary>
    static class MessageBoxes
    {
        /// <summary>Runs the action, answers each message box it brings up and returns their texts.</summary>
        public static List<string> During(Action act, DialogResult answer = DialogResult.OK)
        {
            var texts = new List<string>();
            var answered = new HashSet<Form>();
            var timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && !answered.Contains(f));
                if (box == null) return;
                answered.Add(box);
                texts.Add(Ui.MessageText(box));
                box.DialogResult = answer;
            };
            timer.Start();
            try
            {
                act();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
            return texts;
        }
    }
}
