// Stand-in for the host editor's base library (BradeVel.BaseClasses.EditDriver): not the host's code.
using System;
using System.Windows.Forms;
using BradeVel.BaseClasses.EditDriver.TagData.Control;

namespace BradeVel.BaseClasses.EditDriver.TagData.Control
{
    /// <summary>The fields of one tag: name, data type and scope, and the driver's own fields.</summary>
    public class EditTagControl : UserControl
    {
        protected Label _TagNameTitle, _DataTypeTitle, _ScopeNameTitle;
        protected TextBox _TagNameTxt;
        protected ComboBox _DataTypeList, _ScopeList;
        protected TagFile _TagFile;
        protected TagInfo _OldTagInfo;
        protected bool _EditMode;
        protected IDriverAPIs _DrvAPIs;

        public EditTagControl()
        {
            _TagNameTitle = new Label { Name = "_TagNameTitle", Text = "Tag name", Location = new System.Drawing.Point(0, 4) };
            _TagNameTxt = new TextBox { Name = "_TagNameTxt", Location = new System.Drawing.Point(100, 0), Width = 150 };
            _DataTypeTitle = new Label { Name = "_DataTypeTitle", Text = "Data type", Location = new System.Drawing.Point(0, 30) };
            _DataTypeList = new ComboBox { Name = "_DataTypeList", Location = new System.Drawing.Point(100, 26), Width = 150 };
            _ScopeNameTitle = new Label { Name = "_ScopeNameTitle", Text = "Scope", Location = new System.Drawing.Point(0, 56) };
            _ScopeList = new ComboBox { Name = "_ScopeList", DropDownStyle = ComboBoxStyle.DropDownList, Location = new System.Drawing.Point(100, 52), Width = 150 };
            Controls.AddRange(new System.Windows.Forms.Control[] { _TagNameTitle, _TagNameTxt, _DataTypeTitle, _DataTypeList, _ScopeNameTitle, _ScopeList });
        }

        public virtual void Initialize(TagFile tagFile, TagInfo tagInfo, IDriverAPIs DrvAPIs, bool EditMode)
        {
            _TagFile = tagFile;
            _OldTagInfo = tagInfo;
            _DrvAPIs = DrvAPIs;
            _EditMode = EditMode;
            foreach (ScopeInfo scope in tagFile.ScopeInfos)
                _ScopeList.Items.Add(scope.Name);
            if (tagInfo != null)
            {
                _TagNameTxt.Text = tagInfo.Name;
                _DataTypeList.Text = tagInfo.TypeName;
                _ScopeList.SelectedIndex = tagInfo.ScopeIndex;
            }
            UpdateAdditionalInfo();
        }

        /// <summary>The tag as the fields describe it; null when a field is refused.</summary>
        public virtual TagInfo GetTagInfo()
        {
            TagInfo info = _TagFile.NewTagInfoHelper();
            info.Name = _TagNameTxt.Text;
            info.TypeName = _DataTypeList.Text;
            info.Type = _TagFile.GetDataTypeNo(info.TypeName);
            if (!SetAdditionalInfo(info))
                return null;
            SetFlags(info);
            return info;
        }

        protected virtual bool SetAdditionalInfo(TagInfo Info) { return true; }
        protected virtual void UpdateAdditionalInfo() { }

        /// <summary>An edited tag keeps the project's use of the old one.</summary>
        protected void SetFlags(TagInfo Info)
        {
            if (_EditMode && _OldTagInfo != null && _OldTagInfo.GetUsingFlag())
                Info.SetUsingFlag();
        }

        /// <summary>Adds the tag, in place of the edited one; 0 on success, else an error code of TagDef.</summary>
        protected virtual uint AddTag(TagInfo tagInfo, object addressInfo)
        {
            if (!_EditMode || _OldTagInfo == null)
                return _TagFile.AddTagInfo(tagInfo, false);
            int index = _TagFile.TagUdefType.IndexOf(_OldTagInfo);
            _TagFile.TagUdefType.RemoveAt(index);
            uint result = _TagFile.AddTagInfo(tagInfo, false);
            if (result == 0)
                _TagFile.TagUdefType.RemoveAt(_TagFile.TagUdefType.Count - 1);
            _TagFile.TagUdefType.Insert(index, result == 0 ? tagInfo : _OldTagInfo);
            return result;
        }

        internal uint Save()
        {
            TagInfo info = GetTagInfo();
            if (info == null)
                return uint.MaxValue;
            uint result = AddTag(info, _TagFile.GetAddressInfo(info));
            if (result != 0 && result != uint.MaxValue)
                MessageBox.Show(FindForm(), TagDef.GetErrorString(result, info.Name), FindForm().Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return result;
        }
    }
}

namespace BradeVel.BaseClasses.EditDriver.TagData.Form
{
    /// <summary>Dialog of a tag; OK adds the tag and stays open when it is refused.</summary>
    public class EditTagForm : TagDataDialog
    {
        private EditTagControl _Control;

        public virtual void Initialize(TagFile tagFile, TagInfo tagInfo, IDriverAPIs DrvAPIs, bool EditMode)
        {
            _Control = NewEditTagControl();
            SetControl(_Control);
            _Control.Initialize(tagFile, tagInfo, DrvAPIs, EditMode);
        }

        protected virtual EditTagControl NewEditTagControl() { return new EditTagControl(); }

        protected override void OnOK()
        {
            if (_Control.Save() == 0)
                base.OnOK();
        }
    }
}
