// Stand-in for the host editor's base library (BradeVel.BaseClasses.EditDriver): not the host's code.
using System;
using System.Collections;
using System.Windows.Forms;
using BradeVel.BaseClasses.EditDriver.TagData.Control.VirtualMode;
using BradeVel.BaseClasses.EditDriver.TagData.Form;

namespace BradeVel.BaseClasses.EditDriver.TagData.Control
{
    /// <summary>
    /// The tag file's editor: its tag and data type lists, the buttons that add, edit and delete
    /// tags and data types, import and export, and the data type filter.
    /// </summary>
    public class TagMainInfoControl : UserControl
    {
        protected IDriverProperty _DrvProp;
        protected DriverTagData _DrvTagData;
        protected TagFile _TagFile;
        protected UsingTagInfomation _UsingTagInfo;
        protected TagListViewControl _TagListView;
        protected ArrayList _UserDataTypelist = new ArrayList();

        protected Panel _TagDataNamePanel, _ButtonSetPanel;
        protected GroupBox _MainListGroup;
        protected Label _TagDataNameTitle, _FilterDataTypeTitle;
        protected TextBox _TagDataName;
        protected ComboBox _FilterDataType, _FilterUsage;
        protected Button _AddTagButton, _EditTagButton, _DeleteTagButton, _AddDataTypeButton, _EditDataTypeButton;
        protected Button _ImportButton, _ExportButton, _UpdateButton;
        protected SaveFileDialog _ExportSaveFileDialog = new SaveFileDialog();

        public TagMainInfoControl()
        {
            _TagDataNameTitle = new Label { Name = "_TagDataNameTitle", Text = "Name", AutoSize = true, Location = new System.Drawing.Point(0, 4) };
            _TagDataName = new TextBox { Name = "_TagDataName", ReadOnly = true, Location = new System.Drawing.Point(60, 0), Width = 150 };
            _FilterDataTypeTitle = new Label { Name = "_FilterDataTypeTitle", Text = "Filter", AutoSize = true, Location = new System.Drawing.Point(220, 4) };
            _FilterDataType = new ComboBox { Name = "_FilterDataType", DropDownStyle = ComboBoxStyle.DropDownList, Location = new System.Drawing.Point(270, 0), Width = 150 };
            _FilterUsage = new ComboBox { Name = "_FilterUsage", DropDownStyle = ComboBoxStyle.DropDownList, Visible = false };
            _TagDataNamePanel = new Panel { Name = "_TagDataNamePanel", Dock = DockStyle.Top, Height = 28 };
            _TagDataNamePanel.Controls.AddRange(new System.Windows.Forms.Control[] { _TagDataNameTitle, _TagDataName, _FilterDataTypeTitle, _FilterDataType, _FilterUsage });

            _AddTagButton = NewButton("_AddTagButton", "Add tag", delegate { AddTag(); });
            _EditTagButton = NewButton("_EditTagButton", "Edit tag", delegate { EditTag(); });
            _DeleteTagButton = NewButton("_DeleteTagButton", "Delete tag", delegate { DeleteTag(); });
            _AddDataTypeButton = NewButton("_AddDataTypeButton", "Add data type", delegate { AddDataType(); });
            _EditDataTypeButton = NewButton("_EditDataTypeButton", "Edit data type", delegate { EditDataType(); });
            _ImportButton = NewButton("_ImportButton", "Import", delegate { Import(); });
            _ExportButton = NewButton("_ExportButton", "Export", delegate { Export(); });
            _UpdateButton = NewButton("_UpdateButton", "Update", delegate { UpdateTagList(); UpdateDataTypeList(); });
            _ButtonSetPanel = new FlowLayoutPanel { Name = "_ButtonSetPanel", Dock = DockStyle.Bottom, Height = 34 };
            _ButtonSetPanel.Controls.AddRange(new System.Windows.Forms.Control[] { _AddTagButton, _EditTagButton, _DeleteTagButton, _AddDataTypeButton, _EditDataTypeButton, _ImportButton, _ExportButton, _UpdateButton });

            _MainListGroup = new GroupBox { Name = "_MainListGroup", Dock = DockStyle.Fill };
            Controls.AddRange(new System.Windows.Forms.Control[] { _MainListGroup, _ButtonSetPanel, _TagDataNamePanel });
            _FilterDataType.SelectedIndexChanged += new EventHandler(FilterDataTypeSelectedIndexChanged);
            Size = new System.Drawing.Size(760, 420);
        }

        private static Button NewButton(string name, string text, EventHandler click)
        {
            Button button = new Button { Name = name, Text = text, AutoSize = true };
            button.Click += click;
            return button;
        }

        public virtual void Initialize(IDriverProperty dp, DriverTagData DrvTagData, TagFile File, UsingTagInfomation usingTagInfo)
        {
            _DrvProp = dp;
            _DrvTagData = DrvTagData;
            _TagFile = File;
            _UsingTagInfo = usingTagInfo;
            _TagDataName.Text = File.Name;

            _TagListView = NewTagListViewControl();
            _TagListView.Dock = DockStyle.Fill;
            _TagListView.Initialize(File.DriverAPIs, File.Model, null, null);
            _TagListView.TagViewFilters = GetTagViewFilters();
            _TagListView.TagView.ColumnClick += delegate (object s, ColumnClickEventArgs e) { SortTagList(e, _TagListView.TagViewComparer); };
            _TagListView.DataTypeView.ColumnClick += delegate (object s, ColumnClickEventArgs e) { SortDataTypeList(e, _TagListView.DataTypeViewComparer); };
            _TagListView.TagView.DoubleClick += delegate { EditTag(); };
            _TagListView.DataTypeView.DoubleClick += delegate { EditDataType(); };
            _TagListView.SelectedPageChanged += delegate { UpdateButtonEnabled(); };
            _MainListGroup.Controls.Add(_TagListView);

            UpdateDataTypeList();
            UpdateTagList();
            UpdateButtonEnabled();
        }

        public TagFile TagFile { get { return _TagFile; } }

        protected virtual TagListViewControl NewTagListViewControl() { return new TagListViewControl(); }
        protected virtual EditTagForm NewEditTagForm() { return new EditTagForm(); }
        protected virtual EditDataTypeForm NewEditDataTypeForm() { return new EditDataTypeForm(); }
        protected virtual TagImportForm NewTagImportForm() { return new TagImportForm(); }

        protected virtual void UpdateButtonEnabled()
        {
            bool tagPage = _TagListView.GetCurrentPage() == TAGLISTVIEW_PAGE_INFO.KIND.TAG;
            _AddTagButton.Enabled = _EditTagButton.Enabled = _DeleteTagButton.Enabled = tagPage;
            _AddDataTypeButton.Enabled = _EditDataTypeButton.Enabled = !tagPage;
        }

        /// <summary>Opens the tag form for a new tag; true when a tag was added.</summary>
        protected virtual bool AddTag()
        {
            return ShowEditTagForm(null);
        }

        protected virtual bool EditTag()
        {
            TagInfo tag = _TagListView.SelectedTagInfo;
            return tag != null && ShowEditTagForm(tag);
        }

        private bool ShowEditTagForm(TagInfo tag)
        {
            using (EditTagForm form = NewEditTagForm())
            {
                form.Initialize(_TagFile, tag, _TagFile.DriverAPIs, tag != null);
                if (form.ShowDialog(this) != DialogResult.OK)
                    return false;
            }
            UpdateTagList();
            return true;
        }

        protected virtual bool DeleteTag()
        {
            TagInfo tag = _TagListView.SelectedTagInfo;
            if (tag == null || !DeleteTagInfo(tag))
                return false;
            UpdateTagList();
            return true;
        }

        protected virtual bool DeleteTagInfo(TagInfo tagInfo)
        {
            return _TagFile.RemoveTagInfo(tagInfo.HashKey);
        }

        protected virtual bool AddDataType()
        {
            return ShowEditDataTypeForm(null);
        }

        protected virtual bool EditDataType()
        {
            TagDataType type = _TagListView.SelectedDataType;
            return type != null && ShowEditDataTypeForm(type);
        }

        private bool ShowEditDataTypeForm(TagDataType type)
        {
            using (EditDataTypeForm form = NewEditDataTypeForm())
            {
                form.Initialize(_TagFile, type);
                if (form.ShowDialog(this) != DialogResult.OK)
                    return false;
            }
            UpdateDataTypeList();
            return true;
        }

        protected virtual bool AddScope() { return false; }
        protected virtual bool EditScope() { return false; }
        protected virtual bool DeleteScope() { return false; }

        private void Import()
        {
            using (TagImportForm form = NewTagImportForm())
            {
                form.Initialize(_DrvProp, _TagFile.DriverAPIs, _TagFile, _DrvTagData == null ? 0 : _DrvTagData.PlcCode);
                form.ShowDialog(this);
            }
            UpdateDataTypeList();
            UpdateTagList();
        }

        /// <summary>Asks for a file, completes its extension and writes the tag file in the driver's format (the only one here).</summary>
        private void Export()
        {
            string extension = GetVenderExportFileExtension(null);
            _ExportSaveFileDialog.Filter = "Driver's format (*" + extension + ")|*" + extension;
            if (_ExportSaveFileDialog.ShowDialog(this) != DialogResult.OK)
                return;
            ExportFileInfo info = CreateExportFileInfo(_ExportSaveFileDialog.FileName, _ExportSaveFileDialog.FilterIndex);
            FillExtention(ref info);
            string errMsg;
            uint result = ExportVender(info, new ExportDriverInfo(), _TagFile, out errMsg);
            if (result != 0)
                MessageBox.Show(this, errMsg.Length != 0 ? errMsg : TagDef.GetErrorString(result, info.FilePath), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        protected ExportFileInfo CreateExportFileInfo(string FilePath, int FilterIndex)
        {
            return new ExportFileInfo(FilePath, FilterIndex);
        }

        protected virtual int GetProEXFormatExportFilterIndex { get { return 1; } }
        protected virtual bool FillExtention(ref ExportFileInfo exportFileInfo) { return false; }
        protected virtual string GetVenderExportFileExtension(ExportFileInfo exportFileInfo) { return ImportExportFileInfoBase.COMMON_FILE_EXTENSION; }
        protected virtual uint ExportVender(ExportFileInfo exportFileInfo, ExportDriverInfo DriverInfo, TagFile tag, out string errMsg)
        {
            errMsg = string.Empty;
            return (uint)GlobalDef.RESULT.ERROR;
        }

        protected virtual void UpdateDataTypeFilter() { }
        protected virtual void UpdateUserDataTypeItem() { }

        protected virtual void UpdateDataTypeList()
        {
            _TagListView.ClearDataTypeInfo();
            foreach (TagDataType type in _TagFile.DataTypes)
                _TagListView.AddDataTypeInfo(type, GetDataTypeInfo, false);
            _TagListView.UpdateDataTypeView();
            UpdateDataTypeFilter();
        }

        protected virtual void UpdateTagList()
        {
            _TagListView.ClearTagInfo();
            foreach (TagInfo tag in _TagFile.TagUdefType)
                _TagListView.AddTagInfo(tag, AddressInfoToTagView(tag, _TagFile.GetAddressInfo(tag)), false);
            _TagListView.UpdateTagView();
        }

        protected object GetDataTypeInfo(TagDataType type)
        {
            return _TagFile.GetAddressInfoList(type);
        }

        protected object AddressInfoToTagView(TagInfo tagInfo, object addressInfo)
        {
            return addressInfo;
        }

        protected virtual ITreeListViewItemFilter[] GetTagViewFilters() { return new ITreeListViewItemFilter[0]; }

        /// <summary>Shows the tags of the data type picked in the filter box; its first item shows all.</summary>
        protected ITreeListViewItemFilter GetTagViewFilter()
        {
            return new DataTypeFilter(this);
        }

        private class DataTypeFilter : ITreeListViewItemFilter
        {
            private readonly TagMainInfoControl _Owner;
            public DataTypeFilter(TagMainInfoControl owner) { _Owner = owner; }
            public bool IsShow(TagInfo tag)
            {
                return _Owner._FilterDataType.SelectedIndex <= 0 || tag.TypeName == (string)_Owner._FilterDataType.SelectedItem;
            }
        }

        protected void FilterDataTypeSelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateTagList();
        }

        protected virtual void SortTagList(ColumnClickEventArgs e, ITreeListViewItemComparer[] comp) { }
        protected virtual void SortDataTypeList(ColumnClickEventArgs e, ITreeListViewItemComparer[] comp) { }

        /// <summary>Sorts by the clicked column: a second click on the same column turns the order round.</summary>
        protected void ChangeSortOrder(int index, int column, ITreeListViewItemComparer[] comp)
        {
            if (index >= comp.Length)
                return;
            if (comp[index].Column == column)
                comp[index].Order = comp[index].Order == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            else
            {
                comp[index].Column = column;
                comp[index].Order = SortOrder.Ascending;
            }
        }
    }
}

namespace BradeVel.BaseClasses.EditDriver.TagData.Form
{
    using BradeVel.BaseClasses.EditDriver.TagData.Control;

    /// <summary>A dialog with a control panel over an OK/Cancel panel, sized to its control.</summary>
    public class TagDataDialog : System.Windows.Forms.Form
    {
        protected Panel _pnlControl, _pnlOKCancel;
        protected Button _OKButton, _CancelButton;

        public TagDataDialog()
        {
            _pnlControl = new Panel { Name = "_pnlControl", Location = new System.Drawing.Point(6, 6) };
            _OKButton = new Button { Name = "_OKButton", Text = "OK", Location = new System.Drawing.Point(0, 4) };
            _CancelButton = new Button { Name = "_CancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(84, 4) };
            _OKButton.Click += delegate { OnOK(); };
            _pnlOKCancel = new Panel { Name = "_pnlOKCancel", Size = new System.Drawing.Size(164, 32) };
            _pnlOKCancel.Controls.AddRange(new System.Windows.Forms.Control[] { _OKButton, _CancelButton });
            Controls.AddRange(new System.Windows.Forms.Control[] { _pnlControl, _pnlOKCancel });
            AcceptButton = _OKButton;
            CancelButton = _CancelButton;
            StartPosition = FormStartPosition.CenterScreen;
        }

        /// <summary>Puts the control in the control panel and fits the dialog round it.</summary>
        protected void SetControl(System.Windows.Forms.Control ctrl)
        {
            _pnlControl.Controls.Clear();
            _pnlControl.Size = ctrl.Size;
            ctrl.Dock = DockStyle.Fill;
            _pnlControl.Controls.Add(ctrl);
            _pnlOKCancel.Location = new System.Drawing.Point(_pnlControl.Right - _pnlOKCancel.Width, _pnlControl.Bottom + 6);
            ClientSize = new System.Drawing.Size(_pnlControl.Right + 6, _pnlOKCancel.Bottom + 6);
        }

        /// <summary>Closes with OK; a derived dialog keeps itself open when its data is refused.</summary>
        protected virtual void OnOK()
        {
            DialogResult = DialogResult.OK;
        }
    }

    public class TagMainInfoForm : TagDataDialog
    {
        protected TagMainInfoControl _Control;

        public void Initialize(IDriverProperty dp, DriverTagData DrvTagData, TagFile File, UsingTagInfomation usingTagInfo)
        {
            _Control = NewTagMainInfoControl();
            SetControl(_Control);
            _Control.Initialize(dp, DrvTagData, File, usingTagInfo);
        }

        protected virtual TagMainInfoControl NewTagMainInfoControl() { return new TagMainInfoControl(); }
    }
}
