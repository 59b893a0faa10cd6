// Stand-in for the host editor's base library (BradeVel.BaseClasses.EditDriver): not the host's code.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BradeVel.BaseClasses.EditDriver.Def;
using BradeVel.BaseClasses.EditDriver.TagData.Control;
using BradeVel.BaseClasses.EditDriver.TagData.Control.DataGridViewElements;
using BradeVel.BaseClasses.EditDriver.TagData.Control.DataTypes;

namespace BradeVel.BaseClasses.EditDriver.TagData.Control
{
    /// <summary>
    /// The editor of one data type: its name, a select list of the kinds the driver supports, and
    /// the kind's own control under them.
    /// </summary>
    public class EditDataTypeControl : UserControl
    {
        protected ComboBox _DataTypeSelectList;
        protected TextBox _DataTypeName;
        protected Panel _DataTypePanel;
        private BaseDataTypeControl _DataTypeControl;

        public EditDataTypeControl()
        {
            _DataTypeSelectList = new ComboBox { Name = "_DataTypeSelectList", DropDownStyle = ComboBoxStyle.DropDownList, Location = new System.Drawing.Point(0, 0), Width = 120 };
            _DataTypeName = new TextBox { Name = "_DataTypeName", Location = new System.Drawing.Point(130, 0), Width = 200 };
            _DataTypePanel = new Panel { Name = "_DataTypePanel", Location = new System.Drawing.Point(0, 30), Size = new System.Drawing.Size(620, 340) };
            _DataTypeSelectList.SelectedIndexChanged += (s, e) => DataTypeSelectListSelectedIndexChanged(s, e);
            Controls.AddRange(new System.Windows.Forms.Control[] { _DataTypeSelectList, _DataTypeName, _DataTypePanel });
            Size = new System.Drawing.Size(620, 370);   // room for the largest kind's control
        }

        public TagFile TagFile { get; private set; }
        public TagDataType OldDataType { get; private set; }
        /// <summary>False when the type is in use and may only be looked at.</summary>
        public bool CanEdit { get; private set; }

        public void Initialize(TagFile file, TagDataType type)
        {
            TagFile = file;
            OldDataType = type;
            CanEdit = type == null || !file.IsUsingDataType(type.Name) || type.MemberList != null;
            InitializeDataTypeSelectList();
            if (type != null)
            {
                _DataTypeName.Text = type.Name;
                _DataTypeSelectList.Enabled = false;
            }
            SelectDataTypeSelectList(type == null ? (TypeID)(_DataTypeSelectList.Items.Count > 0 ? ((DataTypeItem)_DataTypeSelectList.Items[0]).TypeID : 0) : (TypeID)type.Type);
        }

        protected virtual void InitializeDataTypeSelectList()
        {
            foreach (TagDataType.TypeID id in TagFile.GetSupportedUserDefinedBasementTypeIDs())
                _DataTypeSelectList.Items.Add(new DataTypeItem(id));
        }

        protected virtual void SelectDataTypeSelectList(TypeID id)
        {
            for (int i = 0; i < _DataTypeSelectList.Items.Count; i++)
            {
                if (((DataTypeItem)_DataTypeSelectList.Items[i]).TypeID == id)
                    _DataTypeSelectList.SelectedIndex = i;
            }
        }

        /// <summary>Shows the control of the selected kind.</summary>
        protected virtual void DataTypeSelectListSelectedIndexChanged(object sender, EventArgs e)
        {
            DataTypeItem item = _DataTypeSelectList.SelectedItem as DataTypeItem;
            _DataTypePanel.Controls.Clear();
            _DataTypeControl = item == null ? null : CreateDataTypeControl(item.TypeID);
            if (_DataTypeControl != null)
                _DataTypePanel.Controls.Add(_DataTypeControl);
        }

        protected virtual BaseDataTypeControl CreateDataTypeControl(TypeID id)
        {
            BaseDataTypeControl ctrl = null;
            if (id == TypeID.TID_STRING)
                ctrl = CreateStringDataTypeControl();
            else if (id == TypeID.TID_ARRAY)
                ctrl = CreateArrayDataTypeControl();
            if (ctrl != null)
                ctrl.Initialize();
            return ctrl;
        }

        protected virtual StringDataTypeControl CreateStringDataTypeControl() { return new StringDataTypeControl(this); }
        protected virtual ArrayDataTypeControl CreateArrayDataTypeControl() { return new ArrayDataTypeControl(this); }

        /// <summary>Builds the type from the fields and adds it; 0 on success, else the refusal, which the kind's control is told of.</summary>
        internal uint Save()
        {
            if (_DataTypeControl == null || !CanEdit)
                return uint.MaxValue;
            TagDataType type = TagFile.NewTagDataTypeHelper();
            type.Name = _DataTypeName.Text;
            type.Type = (uint)_DataTypeControl.MyTypeID;
            _DataTypeControl.GetAdditionalInfo(ref type);
            uint result = TagFile.AddTagDataType(type, TagFile.GetAddressInfoList(type), OldDataType != null);
            if (result != 0)
            {
                _DataTypeControl.NotifyAddTagDataTypeError(result, type);
                MessageBox.Show(FindForm(), TagDef.GetErrorString(result, type.Name), FindForm().Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return result;
        }
    }
}

namespace BradeVel.BaseClasses.EditDriver.TagData.Control.DataTypes
{
    /// <summary>Base of the control of one kind of data type.</summary>
    public class BaseDataTypeControl : UserControl
    {
        protected uint _MyTypeID;
        private readonly EditDataTypeControl _ParentControl;
        private readonly Label _InformationLabel = new Label { Name = "_InformationLabel", AutoSize = true, ForeColor = System.Drawing.Color.DarkRed };

        public BaseDataTypeControl(EditDataTypeControl parent)
        {
            _ParentControl = parent;
            Controls.Add(_InformationLabel);
            Size = new System.Drawing.Size(400, 200);
        }

        public uint MyTypeID { get { return _MyTypeID; } }
        protected TagFile TagFile { get { return _ParentControl.TagFile; } }
        protected TagDataType OldDataType { get { return _ParentControl.OldDataType; } }
        protected bool CanEdit { get { return _ParentControl.CanEdit; } }

        /// <summary>Sets up the controls, then fills them from the edited type or with defaults.</summary>
        public void Initialize()
        {
            InitializeControls();
            if (OldDataType != null)
                SetCurrentDataTypeInfo();
            else
                SetDefaultDataTypeInfo();
            if (!CanEdit)
                SetControlReadOnly();
            SetInfomationLabel();
        }

        protected virtual void InitializeControls() { }
        protected virtual void SetCurrentDataTypeInfo() { }
        protected virtual void SetDefaultDataTypeInfo() { }
        protected virtual void SetControlReadOnly() { Enabled = false; }

        /// <summary>Puts the information label under the controls; it says when the type can only be looked at.</summary>
        protected virtual void SetInfomationLabel()
        {
            _InformationLabel.Text = CanEdit ? string.Empty : "This data type is in use and cannot be changed.";
            _InformationLabel.Location = new System.Drawing.Point(0, Height - 20);
            _InformationLabel.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
        }

        internal void GetAdditionalInfo(ref TagDataType datatype)
        {
            foreach (System.Windows.Forms.Control child in Controls)
            {
                if (child is DataGridView)
                    PickedItemsToTypeIDs((DataGridView)child);
            }
            GetTagDataTypeAdditionalInfo(ref datatype);
        }

        /// <summary>
        /// Mono's grid combo cell keeps the text of the item picked in it; like .NET, the cell is given
        /// the item's ValueMember, the type code of a DataTypeItem.
        /// </summary>
        private static void PickedItemsToTypeIDs(DataGridView grid)
        {
            System.ComponentModel.TypeConverter names = System.ComponentModel.TypeDescriptor.GetConverter(typeof(TypeID));
            foreach (DataGridViewColumn column in grid.Columns)
            {
                if (!(column is DataGridViewComboBoxColumn && ((DataGridViewComboBoxColumn)column).DataSource is IEnumerable<DataTypeItem>))
                    continue;
                foreach (DataGridViewRow row in grid.Rows)
                {
                    if (!row.IsNewRow && row.Cells[column.Index].Value is string)
                        row.Cells[column.Index].Value = names.ConvertFrom(row.Cells[column.Index].Value);
                }
            }
        }

        protected virtual void GetTagDataTypeAdditionalInfo(ref TagDataType datatype) { }
        public virtual void NotifyAddTagDataTypeError(uint errorCode, TagDataType dataType) { }
    }

    public class StringDataTypeControl : BaseDataTypeControl
    {
        protected NumericUpDown _Length;

        public StringDataTypeControl(EditDataTypeControl parent) : base(parent)
        {
            _MyTypeID = (uint)TagDataType.TypeID.STRING;
            Controls.Add(new Label { Text = "Length", Location = new System.Drawing.Point(0, 4), AutoSize = true });
            _Length = new NumericUpDown { Name = "_Length", Minimum = 1, Maximum = 255, Location = new System.Drawing.Point(80, 0) };
            Controls.Add(_Length);
        }

        protected override void SetCurrentDataTypeInfo() { _Length.Value = OldDataType.DataSize / 8; }
        protected override void SetDefaultDataTypeInfo() { _Length.Value = 1; }
        protected override void GetTagDataTypeAdditionalInfo(ref TagDataType datatype) { datatype.DataSize = (uint)_Length.Value * 8; }
    }

    public class ArrayDataTypeControl : BaseDataTypeControl
    {
        private readonly ComboBox _BaseType;
        private readonly DataGridView dgvArrayScale;

        public ArrayDataTypeControl(EditDataTypeControl parent) : base(parent)
        {
            _MyTypeID = (uint)TagDataType.TypeID.ARRAY;
            Controls.Add(new Label { Text = "Element type", Location = new System.Drawing.Point(0, 4), AutoSize = true });
            _BaseType = new ComboBox { Name = "_BaseType", DropDownStyle = ComboBoxStyle.DropDownList, Location = new System.Drawing.Point(100, 0) };
            dgvArrayScale = new DataGridView { Name = "dgvArrayScale", Location = new System.Drawing.Point(0, 30), Size = new System.Drawing.Size(300, 120) };
            dgvArrayScale.Columns.Add(new DGVNumericUpDownColumn { HeaderText = "Start", Minimum = int.MinValue, Maximum = int.MaxValue });
            dgvArrayScale.Columns.Add(new DGVNumericUpDownColumn { HeaderText = "End", Minimum = int.MinValue, Maximum = int.MaxValue });
            // After the grid has moved on from the added row, so that its new row can go.
            dgvArrayScale.UserAddedRow += delegate { BeginInvoke((MethodInvoker)delegate { dgvArrayScale.AllowUserToAddRows = dgvArrayScale.Rows.Count <= MaxDimension; }); };
            dgvArrayScale.UserDeletedRow += delegate { dgvArrayScale.AllowUserToAddRows = true; };
            Controls.AddRange(new System.Windows.Forms.Control[] { _BaseType, dgvArrayScale });
            MaxDimension = int.MaxValue;
        }

        /// <summary>The most dimensions the grid takes.</summary>
        public int MaxDimension { get; set; }

        protected override void InitializeControls()
        {
            foreach (TagDataType.TypeID id in TagFile.GetSupportedBasicDataTypeIDs())
                _BaseType.Items.Add(TagFile.GetDataTypeName((uint)id));
            foreach (TagDataType type in TagFile.DataTypes)
                _BaseType.Items.Add(type.Name);
        }

        protected override void SetDefaultDataTypeInfo()
        {
            _BaseType.SelectedIndex = _BaseType.Items.Count > 0 ? 0 : -1;
        }

        protected override void SetCurrentDataTypeInfo()
        {
            ArrayInfo info = (ArrayInfo)OldDataType.SubInfo;
            _BaseType.SelectedItem = info.BaseTypeName;
            foreach (ArrayInfo.DimensionInfo dim in info.DimensionList)
                dgvArrayScale.Rows.Add((decimal)dim.LowerBound, (decimal)dim.UpperBound);
        }

        protected override void GetTagDataTypeAdditionalInfo(ref TagDataType datatype)
        {
            ArrayInfo info = (ArrayInfo)datatype.CreateSubInfo(TagDataType.TypeID.ARRAY);
            info.BaseTypeName = (string)_BaseType.SelectedItem ?? string.Empty;
            info.BaseType = TagFile.GetDataTypeNo(info.BaseTypeName);
            foreach (DataGridViewRow row in dgvArrayScale.Rows)
            {
                if (row.IsNewRow) continue;
                info.DimensionList.Add(new ArrayInfo.DimensionInfo { LowerBound = Convert.ToInt32(row.Cells[0].Value), UpperBound = Convert.ToInt32(row.Cells[1].Value) });
            }
            datatype.SubInfo = info;
        }
    }

    /// <summary>An item of a data type list: its type code and name.</summary>
    public class DataTypeItem
    {
        public class DataTypeItemComparer : IComparer<DataTypeItem>
        {
            public int Compare(DataTypeItem x, DataTypeItem y) { return string.CompareOrdinal(x.TypeName, y.TypeName); }
        }

        public DataTypeItem() : this(TagDataType.TypeID.NONE, string.Empty) { }

        public DataTypeItem(TagDataType.TypeID id) : this(id, KindName(id)) { }

        public DataTypeItem(TagDataType.TypeID id, string name)
        {
            TypeID = (TypeID)id;
            TypeName = name;
            Names[TypeID] = name;
        }

        private static readonly Dictionary<TypeID, string> Names = new Dictionary<TypeID, string>();

        /// <summary>
        /// Mono's grid combo cell does not look its items up by ValueMember, so a type code in a cell is
        /// shown, and a picked name read back, by the names of the items made for the list.
        /// </summary>
        public class TypeIDConverter : System.ComponentModel.EnumConverter
        {
            public TypeIDConverter() : base(typeof(TypeID)) { }

            public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
            {
                string name;
                if (destinationType == typeof(string) && value is TypeID && Names.TryGetValue((TypeID)value, out name))
                    return name;
                return base.ConvertTo(context, culture, value, destinationType);
            }

            public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
            {
                foreach (KeyValuePair<TypeID, string> pair in Names)
                {
                    if (pair.Value == value as string)
                        return pair.Key;
                }
                return base.ConvertFrom(context, culture, value);
            }
        }

        public TypeID TypeID { get; set; }
        public string TypeName { get; set; }

        private static string KindName(TagDataType.TypeID id)
        {
            return new TagDataType(false) { Type = (uint)id }.GetTypeName();
        }

        public override string ToString() { return TypeName; }
    }
}

namespace BradeVel.BaseClasses.EditDriver.TagData.Control.DataGridViewElements
{
    /// <summary>A grid column of whole numbers kept between Minimum and Maximum.</summary>
    public class DGVNumericUpDownColumn : DataGridViewColumn
    {
        public DGVNumericUpDownColumn() : base(new DGVNumericUpDownCell())
        {
            Maximum = 100;
            Increment = 1;
        }

        public decimal Minimum { get; set; }
        public decimal Maximum { get; set; }
        public decimal Increment { get; set; }

        public override object Clone()
        {
            DGVNumericUpDownColumn copy = (DGVNumericUpDownColumn)base.Clone();
            copy.Minimum = Minimum;
            copy.Maximum = Maximum;
            copy.Increment = Increment;
            return copy;
        }
    }

    /// <summary>Keeps the typed number as its text, as the cells the driver fills by code hold.</summary>
    public class DGVNumericUpDownCell : DataGridViewTextBoxCell
    {
        public override Type ValueType { get { return typeof(string); } }

        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, System.ComponentModel.TypeConverter formattedValueTypeConverter, System.ComponentModel.TypeConverter valueTypeConverter)
        {
            DGVNumericUpDownColumn column = (DGVNumericUpDownColumn)OwningColumn;
            decimal value;
            if (!decimal.TryParse(Convert.ToString(formattedValue), out value) && !decimal.TryParse(Convert.ToString(Value), out value))
                value = column.Minimum;
            return Math.Max(column.Minimum, Math.Min(column.Maximum, decimal.Truncate(value))).ToString();
        }
    }
}

namespace BradeVel.BaseClasses.EditDriver.TagData.Form
{
    /// <summary>Dialog of a data type; OK adds the type and stays open when it is refused.</summary>
    public class EditDataTypeForm : TagDataDialog
    {
        private EditDataTypeControl _Control;

        public void Initialize(TagFile file, TagDataType type)
        {
            _Control = NewEditDataTypeControl();
            _Control.Initialize(file, type);
            SetControl(_Control);
        }

        protected virtual EditDataTypeControl NewEditDataTypeControl() { return new EditDataTypeControl(); }

        protected override void OnOK()
        {
            if (_Control.Save() == 0)
                base.OnOK();
        }
    }
}
