// Stand-in for the host editor's base library (BradeVel.BaseClasses.EditDriver): not the host's code.
using System;
using System.Collections;
using System.Windows.Forms;
using BradeVel.BaseClasses.EditDriver.TagData.Form;

namespace BradeVel.BaseClasses.EditDriver.TagData.Control
{
    /// <summary>
    /// The tag data part of a machine page: which tag file the node uses, and New/Edit buttons that
    /// open the tag file's editor. Change status: 0 unchanged, 1 new tag data, 2 modified.
    /// </summary>
    public class SelectTagControl : UserControl
    {
        protected GroupBox _TagDataGroupBox;
        protected CheckBox _UseTagData;
        protected ComboBox _SelectedTagDataList;
        protected Button _NewButton, _EditButton;
        protected IDriverProperty _DrvProp;
        protected DriverTagData _DrvTagData;
        protected uint _MyPlcCode, _MaxTagCount;
        protected ushort _InitModel, _NewModel;
        protected UsingTagInfomation _UsingTagInfo;
        private int _ChangeStatus;

        public SelectTagControl()
        {
            _UseTagData = new CheckBox { Name = "_UseTagData", Text = "Use tag data", AutoSize = true };
            _SelectedTagDataList = new ComboBox { Name = "_SelectedTagDataList", DropDownStyle = ComboBoxStyle.DropDownList };
            _NewButton = new Button { Name = "_NewButton", Text = "New" };
            _EditButton = new Button { Name = "_EditButton", Text = "Edit" };
            _NewButton.Click += (s, e) => NewClick(s, e);
            _EditButton.Click += (s, e) => EditClick(s, e);
            _TagDataGroupBox = new GroupBox { Name = "_TagDataGroupBox" };
            _TagDataGroupBox.Controls.AddRange(new System.Windows.Forms.Control[] { _UseTagData, _SelectedTagDataList, _NewButton, _EditButton });
            Controls.Add(_TagDataGroupBox);
        }

        public EventHandler CanEditTagData { get; set; }
        public EventHandler NewClicked { get; set; }
        public EventHandler EditClicked { get; set; }
        public EventHandler SelectedTagDataListSelectedIndexChange { get; set; }
        public EventHandler UseTagDataCheckedChange { get; set; }
        public bool ViewMode { get; set; }
        public bool SkipChageStatusInfoInitializeForDefaultButton { get; set; }
        public ushort InitModel { get { return _InitModel; } set { _InitModel = value; } }
        public ushort NewModel { get { return _NewModel; } set { _NewModel = value; } }

        /// <summary>True when the box is ticked and a tag file is selected.</summary>
        public bool UseTagData
        {
            get { return _UseTagData.Checked && GetTagFile(_SelectedTagDataList.Text) != null; }
        }

        /// <summary>Loads the tag data of the PLC code from the TagManager and selects the file of InitModel.</summary>
        public void Initialize(uint MyPlcCode, uint MaxTagCount, IDriverProperty dp)
        {
            _MyPlcCode = MyPlcCode;
            _MaxTagCount = MaxTagCount;
            _DrvProp = dp;
            _DrvTagData = dp.NewDriverTagDataHelper();
            dp.TagManager.GetDriverTagData(MyPlcCode, ref _DrvTagData);
            if (!SkipChageStatusInfoInitializeForDefaultButton)
                _ChangeStatus = 0;
            _SelectedTagDataList.Items.Clear();
            foreach (TagFile file in _DrvTagData.TagFiles.Values)
            {
                _SelectedTagDataList.Items.Add(file.Name);
                if (file.Model == _InitModel)
                    _SelectedTagDataList.SelectedItem = file.Name;
            }
            if (_SelectedTagDataList.SelectedIndex < 0 && _SelectedTagDataList.Items.Count > 0)
                _SelectedTagDataList.SelectedIndex = 0;
            UpdatePanel();
        }

        protected virtual void UpdatePanel()
        {
            _UseTagData.Checked = _SelectedTagDataList.SelectedIndex >= 0;
            SetViewMode();
        }

        protected void SetViewMode()
        {
            _NewButton.Enabled &= !ViewMode;
            _EditButton.Enabled &= !ViewMode;
        }

        public TagFile GetTagFile(string name)
        {
            if (_DrvTagData == null)
                return null;
            foreach (TagFile file in _DrvTagData.TagFiles.Values)
            {
                if (file.Name == name)
                    return file;
            }
            return null;
        }

        public ushort GetSelectedTagModel()
        {
            TagFile file = GetTagFile(_SelectedTagDataList.Text);
            return file == null ? (ushort)0 : file.Model;
        }

        public int GetChangeStatus() { return _ChangeStatus; }

        /// <summary>Drops the tag files that the node does not use.</summary>
        public void RemoveUnuseTagData()
        {
            ushort model = GetSelectedTagModel();
            foreach (TagFile file in new ArrayList(_DrvTagData.TagFiles.Values))
            {
                if (!UseTagData || file.Model != model)
                    _DrvTagData.TagFiles.Remove(file.Model);
            }
        }

        public void SetUsingTagInfo(UsingTagInfomation info) { _UsingTagInfo = info; }

        protected virtual string CreateNewTagDataName() { return string.Empty; }
        protected virtual TagMainInfoForm NewTagMainInfoForm() { return new TagMainInfoForm(); }
        protected virtual TagMainInfoControl NewTagMainListContol() { return new TagMainInfoControl(); }

        /// <summary>Creates a tag file under a new name and model and opens its editor; OK keeps it.</summary>
        protected virtual void NewClick(object sender, EventArgs e)
        {
            string name = CreateNewTagDataName();
            if (name.Length == 0)
                return;
            TagFile file = _DrvTagData.NewTagFileHelper();
            file.Name = name;
            file.Parent = _DrvTagData;
            ushort model = 1;
            while (_DrvTagData[model] != null)
                model++;
            file.Model = model;
            if (!ShowTagMainInfoForm(file))
                return;
            _DrvTagData.SetTagFile(file);
            _SelectedTagDataList.Items.Add(name);
            _SelectedTagDataList.SelectedItem = name;
            _ChangeStatus = 1;
            UpdatePanel();
            if (NewClicked != null) NewClicked(this, e);
        }

        /// <summary>Opens the editor of the selected tag file; Cancel puts its tags and types back.</summary>
        protected virtual void EditClick(object sender, EventArgs e)
        {
            TagFile file = GetTagFile(_SelectedTagDataList.Text);
            if (file == null)
                return;
            ArrayList types = new ArrayList(file.DataTypes), tags = new ArrayList(file.TagUdefType);
            file.DataTypes.Clear();
            file.TagUdefType.Clear();
            foreach (TagDataType type in types) file.DataTypes.Add(type.Clone());
            foreach (TagInfo tag in tags) file.TagUdefType.Add(tag.Clone());
            if (!ShowTagMainInfoForm(file))
            {
                file.DataTypes.Clear();
                file.DataTypes.AddRange(types);
                file.TagUdefType.Clear();
                file.TagUdefType.AddRange(tags);
                return;
            }
            if (_ChangeStatus == 0)
                _ChangeStatus = 2;
            if (EditClicked != null) EditClicked(this, e);
        }

        private bool ShowTagMainInfoForm(TagFile file)
        {
            using (TagMainInfoForm form = NewTagMainInfoForm())
            {
                form.Initialize(_DrvProp, _DrvTagData, file, _UsingTagInfo);
                return form.ShowDialog(FindForm()) == DialogResult.OK;
            }
        }

        /// <summary>Stores the tag data in the TagManager; 0 on success.</summary>
        public virtual uint SaveTagFile()
        {
            return _DrvProp.TagManager.SetDriverTagData(_DrvTagData);
        }
    }
}
