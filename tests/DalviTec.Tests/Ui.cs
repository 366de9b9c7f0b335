using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace DalviTec.Tests
{
    /// <summary>
    /// Test helpers: logging in to the stand-in server, and answering the modal dialogs a call opens.
    /// </summary>
    static class Ui
    {
        public static void Login()
        {
            if (Program.Login() != null)
                throw new InvalidOperationException("login failed");
        }

        /// <summary>
        /// Runs act; each modal dialog it opens is handed to answer once. Returns the message boxes' texts.
        /// </summary>
        public static List<string> Modal(Action act, Action<Form> answer)
        {
            List<string> texts = new List<string>();
            HashSet<Form> seen = new HashSet<Form>();
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && seen.Add(f)).ToList())
                {
                    if (f.GetType().Name == "MessageBoxForm")
                        texts.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
                    answer(f);
                }
            };
            timer.Start();
            try
            {
                act();
            }
            finally
            {
                timer.Dispose();
            }
            return texts;
        }

        /// <summary>
        /// Answers every message box with the given result and closes any other dialog with Cancel.
        /// </summary>
        public static List<string> Modal(Action act, DialogResult result) =>
            Modal(act, f => f.DialogResult = f.GetType().Name == "MessageBoxForm" ? result : DialogResult.Cancel);

        public static object Call(object target, string name, params object[] args) =>
            target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);

        public static T Field<T>(object target, string name) =>
            (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(target);
    }
}
