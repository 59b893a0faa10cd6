// Example host: does the editor's part for the plug-in, and no more. It creates the driver's
// DriverProperty, shows its names, opens each page in a dialog whose OK saves, and shows the summaries.
using System;
using System.Drawing;
using System.Windows.Forms;
using BradeVel.BaseClasses.EditDriver;

namespace SAEJ1939Example
{
    public static class Program
    {
        private const uint DriverID = 0;
        private static readonly BradeVel.Drivers.SAEJ1939.DriverProperty Driver = new BradeVel.Drivers.SAEJ1939.DriverProperty();
        private static readonly TextBox Summary = new TextBox { Multiline = true, ReadOnly = true, Location = new Point(10, 80), Size = new Size(460, 170) };

        [STAThread]
        public static void Main()
        {
            Form main = new Form { Text = "SAE J1939 example host", ClientSize = new Size(480, 260) };
            main.Controls.Add(new Label { AutoSize = true, Location = new Point(10, 10),
                Text = string.Format("{0} ({1})", Driver.GetPropertyName(DriverID), Driver.GetPropertyMakerName(DriverID)) });
            string[][] pages = { new[] { "Port", "guiportgmu" }, new[] { "Machine", "guimachinegmu" }, new[] { "Tag address", "guiworddevice" } };
            for (int i = 0; i < pages.Length; i++)
            {
                string group = pages[i][1];
                Button button = new Button { Text = pages[i][0], Location = new Point(10 + i * 110, 40), Width = 100 };
                button.Click += delegate { OpenPage(main, group); };
                main.Controls.Add(button);
            }
            main.Controls.Add(Summary);
            ShowSummaries();
            Application.Run(main);
        }

        private static void OpenPage(Form owner, string group)
        {
            IDriverAPIs api = Driver.DriverAPIs(DriverID);
            if (group == "guiworddevice")
                api["dev,model"] = api["[node],model"] ?? "0";
            object model = api["[node],model"];
            IDriverControl page = Driver.NewGUI(DriverID, group);
            if (page == null)
                return;
            Control control = (Control)page;
            using (Form dialog = new Form { Text = group, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen })
            {
                Button ok = new OKButton { Text = "OK" }, cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                dialog.Controls.Add(control);
                dialog.ClientSize = new Size(Math.Max(control.Width, 180), control.Height + 40);
                ok.Location = new Point(dialog.ClientSize.Width - 170, control.Height + 8);
                cancel.Location = new Point(dialog.ClientSize.Width - 85, control.Height + 8);
                ok.Click += delegate
                {
                    if (page.DoDataExchange(true) == 0)
                        dialog.DialogResult = DialogResult.OK;
                };
                dialog.Controls.Add(ok);
                dialog.Controls.Add(cancel);
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;
                page.DoDataExchange(false);
                dialog.ShowDialog(owner);
            }
            // A change status (1 new, 2 modified) written in place of the model tells the host that the
            // node's tag data changed; the node keeps its model.
            if (api["[node],model"] is int)
                api["[node],model"] = model;
            ShowSummaries();
        }

        // The host's OK leaves the focus in the page, so that the page checks the text as typed.
        private class OKButton : Button
        {
            public OKButton() { SetStyle(ControlStyles.Selectable, false); }
        }

        private static void ShowSummaries()
        {
            object address = Driver.DriverAPIs(DriverID)["dev,address"];
            Summary.Text = string.Format("[gmu,summary]\r\n{0}\r\n[node,summary]\r\n{1}\r\nPicked address: {2}",
                Driver.GetPropertySummary(DriverID, "[gmu,summary]"), Driver.GetPropertySummary(DriverID, "[node,summary]"), address);
        }
    }
}
