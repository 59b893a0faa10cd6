// Stand-in for the host editor's base library (BradeVel.BaseClasses.EditDriver): not the host's code.
using System;
using System.Windows.Forms;

namespace BradeVel.BaseClasses.EditDriver.TagData.Control.VirtualMode
{
    /// <summary>A list of tags with their members under them.</summary>
    public class TreeListView : ListView
    {
        public void UpdateView()
        {
            Refresh();
        }
    }

    /// <summary>
    /// The address picker of a page: lists the tags of the model's tag file and their members,
    /// filtered by data type; its OK stores the typed or picked address under "dev,address".
    /// </summary>
    public class TagAddressControl : DriverControl
    {
        protected ComboBox cmbShowFilter, cmbScope;
        protected TextBox txtString;
        protected ImageList imageCalc;
        protected TreeListView TreeListViewObj;
        protected TagFile TagFileObj;
        private readonly uint _DriverID;

        public TagAddressControl(uint DriverID)
        {
            _DriverID = DriverID;
            imageCalc = new ImageList();
            cmbShowFilter = new ComboBox { Name = "cmbShowFilter", DropDownStyle = ComboBoxStyle.DropDownList, Location = new System.Drawing.Point(0, 0), Width = 200 };
            cmbScope = new ComboBox { Name = "cmbScope", DropDownStyle = ComboBoxStyle.DropDownList, Location = new System.Drawing.Point(210, 0), Width = 120 };
            txtString = new TextBox { Name = "txtString", ReadOnly = true, Dock = DockStyle.Bottom };
            TreeListViewObj = new TreeListView { Name = "TreeListViewObj", View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false, Location = new System.Drawing.Point(0, 28), Size = new System.Drawing.Size(600, 300), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom };
            TreeListViewObj.SelectedIndexChanged += delegate
            {
                if (TreeListViewObj.SelectedItems.Count > 0)
                    txtString.Text = (string)TreeListViewObj.SelectedItems[0].Tag;
            };
            cmbShowFilter.SelectedIndexChanged += delegate { FillTreeListView(); };
            Controls.AddRange(new System.Windows.Forms.Control[] { TreeListViewObj, cmbShowFilter, cmbScope, txtString });
            Size = new System.Drawing.Size(600, 360);
        }

        /// <summary>Loads the tag file of the model in "dev,model"; on save, stores the picked address.</summary>
        public override uint DoDataExchange(bool bSave)
        {
            if (bSave)
            {
                string address = txtString.Text;
                if (address.Length == 0 && TreeListViewObj.SelectedItems.Count > 0)
                    address = (string)TreeListViewObj.SelectedItems[0].Tag;
                if (address.Length == 0)
                    return 0xffff;
                m_api["dev,address"] = address;
                return 0;
            }
            TagFileObj = TagManager.FindTagFile(Convert.ToUInt16(m_api["dev,model"]));
            cmbScope.Items.Clear();
            if (TagFileObj != null)
            {
                foreach (ScopeInfo scope in TagFileObj.ScopeInfos)
                    cmbScope.Items.Add(scope.Name);
            }
            InitializeTreeListView();
            cmbShowFilter.Items.Clear();
            cmbShowFilter.Items.Add(TagDef.GetString("FILTER_USAGE_ALL"));
            SetShowFilterBasicItem();
            SetShowFilterUserDefItem();
            cmbShowFilter.SelectedIndex = 0;
            return 0;
        }

        protected virtual void InitializeTreeListView()
        {
            TreeListViewObj.Columns.Clear();
            TreeListViewObj.Columns.Add(GetTreeListViewTagNameColumnName());
            TreeListViewObj.Columns.Add(GetTreeListViewCommentColumnName());
            TreeListViewObj.Columns.Add("Data type");
        }

        protected virtual string GetTreeListViewTagNameColumnName() { return "Tag"; }
        protected virtual string GetTreeListViewCommentColumnName() { return "Comment"; }
        protected virtual void SetShowFilterBasicItem() { }
        protected virtual void SetShowFilterUserDefItem() { }

        /// <summary>Adds the non-empty entries to the box.</summary>
        protected void SetCmbBoxItem(ComboBox box, string[] items)
        {
            foreach (string item in items)
            {
                if (!string.IsNullOrEmpty(item))
                    box.Items.Add(item);
            }
        }

        private void FillTreeListView()
        {
            TreeListViewObj.Items.Clear();
            if (TagFileObj == null)
                return;
            string filter = cmbShowFilter.SelectedIndex > 0 ? (string)cmbShowFilter.SelectedItem : null;
            foreach (TagInfo tag in TagFileObj.TagUdefType)
            {
                if (filter != null && tag.TypeName != filter)
                    continue;
                TreeListViewObj.Items.Add(new ListViewItem(new[] { tag.Name, tag.Comment, tag.TypeName }) { Tag = tag.Name });
                TagDataType type = TagFileObj.GetUserDefinedDataType(tag.TypeName);
                if (type == null || type.MemberList == null)
                    continue;
                foreach (TagInfo member in type.MemberList)
                {
                    string address = tag.Name + "." + member.Name;
                    TreeListViewObj.Items.Add(new ListViewItem(new[] { "    " + address, member.Comment, member.TypeName }) { Tag = address });
                }
            }
            TreeListViewObj.UpdateView();
        }
    }
}
