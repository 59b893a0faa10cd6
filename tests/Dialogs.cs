using System;
using System.Reflection;
using System.Windows.Forms;

namespace BradeVel.Drivers.SAEJ1939.Tests
{
    /// <summary>Answers the modal dialog that an action opens, as a user would, so that the action returns.</summary>
    internal static class Dialogs
    {
        /// <summary>Runs the action and hands each other form it opens, in turn, to the next answer; a form left open is closed.</summary>
        public static void Answer(Action action, params Action<Form>[] answers)
        {
            Form[] before = new Form[Application.OpenForms.Count];
            ((System.Collections.ICollection)Application.OpenForms).CopyTo(before, 0);
            int next = 0;
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (Array.IndexOf(before, form) < 0 && form.Visible && next < answers.Length)
                    {
                        timer.Stop();
                        answers[next++](form);
                        if (form.Visible)
                            form.Close();
                        timer.Start();
                        return;
                    }
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); }
        }

        /// <summary>Runs the action and closes the message box it shows; the box's text, or null when none showed.</summary>
        public static string MessageOf(Action action)
        {
            string text = null;
            Answer(action, box =>
            {
                FieldInfo field = box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);   // Mono's message box
                text = field == null ? box.Text : (string)field.GetValue(box);
            });
            return text;
        }

        public static T Find<T>(Control owner, string name) where T : Control
        {
            return (T)owner.Controls.Find(name, true)[0];
        }
    }
}
