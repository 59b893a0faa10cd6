// Stand-in for the host editor's base library (BradeVel.BaseClasses.EditDriver): not the host's code.
using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using BradeVel.BaseClasses.EditDriver.TagData;

namespace BradeVel.BaseClasses.EditDriver
{
    /// <summary>A setting page that the host shows in its dialog.</summary>
    public interface IDriverControl
    {
        uint DoDataExchange(bool bSave);
        bool NeedObtainAddressName();
        uint NotifyUsingAddressName(string plcName, AddressInformation[] informations);
    }

    /// <summary>
    /// Base of a setting page: moves values between controls and the property store (DDX_*),
    /// and builds the page's summary as "title: value" lines while m_IsSummary is set.
    /// </summary>
    public class DriverControl : UserControl, IDriverControl
    {
        protected IDriverAPIs m_api;
        protected Hashtable m_TitleTbl = new Hashtable();
        protected bool m_IsSummary;
        private readonly StringBuilder _Summary = new StringBuilder();
        private readonly Label lbComment;

        public DriverControl()
        {
            lbComment = new Label { Name = "lbComment", AutoSize = true, Dock = DockStyle.Bottom };
            Controls.Add(lbComment);
        }

        public string Group { get; set; }
        public TagManager TagManager { get; set; }

        public IDriverAPIs DriverAPIs
        {
            get { return m_api; }
            set { m_api = value; }
        }

        public virtual uint DoDataExchange(bool bSave) { return 0; }
        public virtual bool NeedObtainAddressName() { return false; }
        public virtual uint NotifyUsingAddressName(string plcName, AddressInformation[] informations) { return 0; }

        /// <summary>Shows or hides the page's control of that name.</summary>
        protected void ControlShow(string name, bool show)
        {
            foreach (Control ctrl in Controls.Find(name, true))
                ctrl.Visible = show;
        }

        protected void DDX_Text(bool bSave, Control ctrl, string key)
        {
            NumericUpDown number = ctrl as NumericUpDown;
            if (bSave)
            {
                m_api[key] = ctrl.Text;
                return;
            }
            string value = m_api[key] as string;
            if (value == null)
                GetDefault(key, out value);
            if (number != null)
                number.Value = Math.Max(number.Minimum, Math.Min(number.Maximum, decimal.Parse(value)));
            else
                ctrl.Text = value;
            if (m_IsSummary && ctrl.Visible)
                AddSummary(key, ctrl.Text);
        }

        /// <summary>Stores the value of the selected item, or selects the item of the stored value.</summary>
        protected void DDX_Combo(bool bSave, ComboBox ctrl, string key, string[] values)
        {
            if (bSave)
            {
                if (ctrl.SelectedIndex >= 0)
                    m_api[key] = values[ctrl.SelectedIndex];
                return;
            }
            string value = m_api[key] as string;
            if (value == null)
                GetDefault(key, out value);
            int index = Array.IndexOf(values, value);
            if (index >= 0)
                ctrl.SelectedIndex = index;
            if (m_IsSummary && ctrl.Visible)
                AddSummary(key, ctrl.Text);
        }

        private void GetDefault(string key, out string value)
        {
            value = string.Empty;
            m_api.GetDefaultProperty(key, ref value);
        }

        protected void AddSummary(string key, string value)
        {
            _Summary.AppendFormat("{0}: {1}", m_TitleTbl[key], value).AppendLine();
        }

        /// <summary>Loads the page with m_IsSummary set and answers the lines it added.</summary>
        public object GetSummary()
        {
            _Summary.Length = 0;
            m_IsSummary = true;
            try
            {
                DoDataExchange(false);
            }
            finally
            {
                m_IsSummary = false;
            }
            return _Summary.ToString();
        }

        /// <summary>Writes the defaults of the page's titled settings, then loads the page when bReload is set.</summary>
        protected uint SetDefaultValue(bool bReload)
        {
            foreach (string key in m_TitleTbl.Keys)
            {
                string value;
                GetDefault(key, out value);
                m_api[key] = value;
            }
            return bReload ? DoDataExchange(false) : 0;
        }
    }
}
