/*
 * Edits a structure data type in a J1939 tag file: the PGN, priority, total byte length,
 * description and a grid of members with byte and bit offsets. InitializeControls unpacks PGN and
 * priority from the existing type's Info word and loads the PGN definition file into the shared
 * tag file object once. It then fills the type column and the combo of predefined PGN structures.
 * On save, GetTagDataTypeAdditionalInfo packs PGN and priority back into Info and takes the member
 * list from MemberList. That list starts with a BYTE array header sized by udLength, followed by
 * one entry per filled grid row. Conversion rules sit in the tag file's _ConversionData under a
 * "PGN.SPN" key and are edited from the checkbox column.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using BradeVel.BaseClasses.EditDriver.TagData;
using BradeVel.BaseClasses.EditDriver.TagData.Control;
using BradeVel.BaseClasses.EditDriver.TagData.Control.DataGridViewElements;
using BradeVel.Drivers.SAEJ1939.TagData.Control;
using BradeVel.BaseClasses.EditDriver.TagData.Control.DataTypes;

namespace BradeVel.Drivers.SAEJ1939.TagData.Control.DataTypes
{
    /// <summary>
    /// Structure Data Type控制項
    /// </summary>
    public class SAEJ1939_StructureDataType : BaseDataTypeControl
    {
        #region ---Control Variables---
        /// <summary>
        /// One row per structure member, with cells in the order given by ColumnIndex; the trailing
        /// new row is never turned into a member.
        /// </summary>
        private System.Windows.Forms.DataGridView dataGridView_memberList;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip_memberList;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_add_member;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_delete_member;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_move_up;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_move_down;
        private System.Windows.Forms.Label lbPGN;
        private System.Windows.Forms.Label lbLength;
        private System.Windows.Forms.NumericUpDown udPGN;
        private System.Windows.Forms.NumericUpDown udLength;
        private System.Windows.Forms.TextBox tbDescription;
        private System.Windows.Forms.Label lbDescription;
        private System.Windows.Forms.NumericUpDown udPriority;
        private System.Windows.Forms.Label lbPriority;
        private System.Windows.Forms.CheckBox chSortbyPGNType;
        private System.Windows.Forms.Label lbPreDefine;
        private System.Windows.Forms.ComboBox cbPGNType;
        /// <summary>
        /// Set in InitializeControls from TagFile and used by the conversion dialog and the
        /// predefined PGN combo; it stays null until then.
        /// </summary>
        private SAEJ1939_TagFile SAEJ1939TagFile;
        /// <summary>
        /// Maps each combo display string to its TagInfo; entries are keyed by the exact text, so
        /// two identical strings share one entry.
        /// </summary>
        private Hashtable _PGNTagComboList;
        /// <summary>
        /// Maps the same combo display strings to the matching TagDataType, filled in step with
        /// _PGNTagComboList.
        /// </summary>
        private Hashtable _PGNTypeComboList;
        /// <summary>
        /// Member name cells use a numeric up-down column, so the name is a number from 0 to
        /// 516096; the conversion code uses it as the SPN.
        /// </summary>
        private DGVNumericUpDownColumn ColumnMemberName;
        private System.Windows.Forms.DataGridViewComboBoxColumn ColumnDatatype;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnDescription;
        private DGVNumericUpDownColumn ColumnLength;
        private DGVNumericUpDownColumn ColumnByteOffset;
        private DGVNumericUpDownColumn ColumnBitOffset;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ColumnConversionEnable;
        /// <summary>
        /// Receives the data type name when a predefined PGN is chosen.
        /// </summary>
        private SAEJ1939_EditDataTypeControl _Parent;
        /// <summary>
        /// Data source of the type column: supported basic types first, then sorted STRING types
        /// from the tag file.
        /// </summary>
        private List<DataTypeItem>              dataTypeList            = new List<DataTypeItem>();
        /// <summary>
        /// When true, every column sorts automatically and the move up/down menu items are removed.
        /// </summary>
        private bool                            _EnableSort             = true;

        /// <summary>
        /// Declare structure member info grid column
        /// </summary>
        private enum ColumnIndex
        {
            /// <summary>
            /// Values must match the order of Columns.AddRange in InitializeComponent; the
            /// conversion code also uses the literal indexes 0, 1, 2 and 6 for MemberName,
            /// DataType, Description and ConversionEnable.
            /// </summary>
            Undefined   = -1,   // Undefined        
            MemberName  = 0,    // Member Name
            DataType    = 1,    // Data Type
            Description = 2,    // Description
            Length      = 3,    // Length
            ByteOffset  = 4,    // ByteOffset
            BitOffset   = 5,    // Bit Offset
            ConversionEnable = 6,// bConversion
            /// <summary>
            /// Equals the number of grid columns.
            /// </summary>
            Count       = 7,
        }
        #endregion

        public SAEJ1939_StructureDataType(SAEJ1939_EditDataTypeControl parent)
            : base(parent)
        {
            // The type ID is set before the designer code runs, so the base class sees it as
            // STRUCTURE from the start.
            _MyTypeID = (uint)TagDataType.TypeID.STRUCTURE;  // STRUCTURE
            InitializeComponent();

            // Created after InitializeComponent; they are only filled later by UpdatePGNTypeCombo.
            _PGNTagComboList = new Hashtable();
            _PGNTypeComboList = new Hashtable();
            _Parent = parent;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases the designer container, which owns the context menu strip created with it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// 初始化所有控制項型態
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SAEJ1939_StructureDataType));
            this.dataGridView_memberList = new System.Windows.Forms.DataGridView();
            this.ColumnMemberName = new BradeVel.BaseClasses.EditDriver.TagData.Control.DataGridViewElements.DGVNumericUpDownColumn();
            this.ColumnDatatype = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.ColumnDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnLength = new BradeVel.BaseClasses.EditDriver.TagData.Control.DataGridViewElements.DGVNumericUpDownColumn();
            this.ColumnByteOffset = new BradeVel.BaseClasses.EditDriver.TagData.Control.DataGridViewElements.DGVNumericUpDownColumn();
            this.ColumnBitOffset = new BradeVel.BaseClasses.EditDriver.TagData.Control.DataGridViewElements.DGVNumericUpDownColumn();
            this.ColumnConversionEnable = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.contextMenuStrip_memberList = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem_add_member = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_delete_member = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_move_up = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_move_down = new System.Windows.Forms.ToolStripMenuItem();
            this.lbPGN = new System.Windows.Forms.Label();
            this.lbLength = new System.Windows.Forms.Label();
            this.udPGN = new System.Windows.Forms.NumericUpDown();
            this.udLength = new System.Windows.Forms.NumericUpDown();
            this.tbDescription = new System.Windows.Forms.TextBox();
            this.lbDescription = new System.Windows.Forms.Label();
            this.udPriority = new System.Windows.Forms.NumericUpDown();
            this.lbPriority = new System.Windows.Forms.Label();
            this.chSortbyPGNType = new System.Windows.Forms.CheckBox();
            this.lbPreDefine = new System.Windows.Forms.Label();
            this.cbPGNType = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_memberList)).BeginInit();
            this.contextMenuStrip_memberList.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udPGN)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udLength)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udPriority)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView_memberList
            // 
            this.dataGridView_memberList.AllowUserToResizeRows = false;
            this.dataGridView_memberList.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dataGridView_memberList.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView_memberList.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView_memberList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridView_memberList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnMemberName,
            this.ColumnDatatype,
            this.ColumnDescription,
            this.ColumnLength,
            this.ColumnByteOffset,
            this.ColumnBitOffset,
            this.ColumnConversionEnable});
            resources.ApplyResources(this.dataGridView_memberList, "dataGridView_memberList");
            this.dataGridView_memberList.ContextMenuStrip = this.contextMenuStrip_memberList;
            this.dataGridView_memberList.Name = "dataGridView_memberList";
            this.dataGridView_memberList.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridView_memberList.RowTemplate.Height = 21;
            this.dataGridView_memberList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView_memberList.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dataGridView_memberList_RowsAdded);
            this.dataGridView_memberList.DefaultValuesNeeded += new System.Windows.Forms.DataGridViewRowEventHandler(this.dataGridView_memberList_DefaultValuesNeeded);
            this.dataGridView_memberList.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dataGridView_memberList_RowsRemoved);
            this.dataGridView_memberList.RowStateChanged += new System.Windows.Forms.DataGridViewRowStateChangedEventHandler(this.dataGridView_memberList_RowStateChanged);
            this.dataGridView_memberList.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_memberList_CellContentClick);
            // 
            // ColumnMemberName
            // 
            resources.ApplyResources(this.ColumnMemberName, "ColumnMemberName");
            this.ColumnMemberName.Increment = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.ColumnMemberName.Maximum = new decimal(new int[] {
            516096,
            0,
            0,
            0});
            this.ColumnMemberName.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.ColumnMemberName.Name = "ColumnMemberName";
            this.ColumnMemberName.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.ColumnMemberName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // ColumnDatatype
            // 
            this.ColumnDatatype.DisplayStyleForCurrentCellOnly = true;
            resources.ApplyResources(this.ColumnDatatype, "ColumnDatatype");
            this.ColumnDatatype.Items.AddRange(new object[] {
            "BYTE",
            "WORD",
            "DWORD",
            "REAL"});
            this.ColumnDatatype.Name = "ColumnDatatype";
            this.ColumnDatatype.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.ColumnDatatype.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // ColumnDescription
            // 
            resources.ApplyResources(this.ColumnDescription, "ColumnDescription");
            this.ColumnDescription.Name = "ColumnDescription";
            // 
            // ColumnLength
            // 
            resources.ApplyResources(this.ColumnLength, "ColumnLength");
            this.ColumnLength.Increment = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.ColumnLength.Maximum = new decimal(new int[] {
            14287,
            0,
            0,
            0});
            this.ColumnLength.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.ColumnLength.Name = "ColumnLength";
            this.ColumnLength.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.ColumnLength.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // ColumnByteOffset
            // 
            resources.ApplyResources(this.ColumnByteOffset, "ColumnByteOffset");
            this.ColumnByteOffset.Increment = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.ColumnByteOffset.Maximum = new decimal(new int[] {
            1784,
            0,
            0,
            0});
            this.ColumnByteOffset.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.ColumnByteOffset.Name = "ColumnByteOffset";
            this.ColumnByteOffset.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.ColumnByteOffset.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // ColumnBitOffset
            // 
            resources.ApplyResources(this.ColumnBitOffset, "ColumnBitOffset");
            this.ColumnBitOffset.Increment = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.ColumnBitOffset.Maximum = new decimal(new int[] {
            7,
            0,
            0,
            0});
            this.ColumnBitOffset.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.ColumnBitOffset.Name = "ColumnBitOffset";
            // 
            // ColumnConversionEnable
            // 
            resources.ApplyResources(this.ColumnConversionEnable, "ColumnConversionEnable");
            this.ColumnConversionEnable.Name = "ColumnConversionEnable";
            this.ColumnConversionEnable.ReadOnly = true;
            this.ColumnConversionEnable.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.ColumnConversionEnable.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // contextMenuStrip_memberList
            // 
            this.contextMenuStrip_memberList.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_add_member,
            this.toolStripMenuItem_delete_member,
            this.ToolStripMenuItem_move_up,
            this.ToolStripMenuItem_move_down});
            this.contextMenuStrip_memberList.Name = "contextMenuStrip_memberList";
            this.contextMenuStrip_memberList.ShowImageMargin = false;
            resources.ApplyResources(this.contextMenuStrip_memberList, "contextMenuStrip_memberList");
            this.contextMenuStrip_memberList.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_memberList_Opening);
            // 
            // toolStripMenuItem_add_member
            // 
            this.toolStripMenuItem_add_member.Name = "toolStripMenuItem_add_member";
            resources.ApplyResources(this.toolStripMenuItem_add_member, "toolStripMenuItem_add_member");
            this.toolStripMenuItem_add_member.Click += new System.EventHandler(this.toolStripMenuItem_add_member_Click);
            // 
            // toolStripMenuItem_delete_member
            // 
            this.toolStripMenuItem_delete_member.Name = "toolStripMenuItem_delete_member";
            resources.ApplyResources(this.toolStripMenuItem_delete_member, "toolStripMenuItem_delete_member");
            this.toolStripMenuItem_delete_member.Click += new System.EventHandler(this.toolStripMenuItem_delete_member_Click);
            // 
            // ToolStripMenuItem_move_up
            // 
            this.ToolStripMenuItem_move_up.CheckOnClick = true;
            this.ToolStripMenuItem_move_up.Name = "ToolStripMenuItem_move_up";
            resources.ApplyResources(this.ToolStripMenuItem_move_up, "ToolStripMenuItem_move_up");
            this.ToolStripMenuItem_move_up.Click += new System.EventHandler(this.toolStripMenuItem_move_up_Click);
            // 
            // ToolStripMenuItem_move_down
            // 
            this.ToolStripMenuItem_move_down.Name = "ToolStripMenuItem_move_down";
            resources.ApplyResources(this.ToolStripMenuItem_move_down, "ToolStripMenuItem_move_down");
            this.ToolStripMenuItem_move_down.Click += new System.EventHandler(this.toolStripMenuItem_move_down_Click);
            // 
            // lbPGN
            // 
            resources.ApplyResources(this.lbPGN, "lbPGN");
            this.lbPGN.Name = "lbPGN";
            // 
            // lbLength
            // 
            resources.ApplyResources(this.lbLength, "lbLength");
            this.lbLength.Name = "lbLength";
            // 
            // udPGN
            // 
            resources.ApplyResources(this.udPGN, "udPGN");
            this.udPGN.Maximum = new decimal(new int[] {
            262143,
            0,
            0,
            0});
            this.udPGN.Name = "udPGN";
            // 
            // udLength
            // 
            resources.ApplyResources(this.udLength, "udLength");
            this.udLength.Maximum = new decimal(new int[] {
            1785,
            0,
            0,
            0});
            this.udLength.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.udLength.Name = "udLength";
            this.udLength.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            resources.ApplyResources(this.tbDescription, "tbDescription");
            this.tbDescription.Name = "tbDescription";
            // 
            // lbDescription
            // 
            resources.ApplyResources(this.lbDescription, "lbDescription");
            this.lbDescription.Name = "lbDescription";
            // 
            // udPriority
            // 
            resources.ApplyResources(this.udPriority, "udPriority");
            this.udPriority.Maximum = new decimal(new int[] {
            7,
            0,
            0,
            0});
            this.udPriority.Name = "udPriority";
            this.udPriority.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // lbPriority
            // 
            resources.ApplyResources(this.lbPriority, "lbPriority");
            this.lbPriority.Name = "lbPriority";
            // 
            // chSortbyPGNType
            // 
            resources.ApplyResources(this.chSortbyPGNType, "chSortbyPGNType");
            this.chSortbyPGNType.Name = "chSortbyPGNType";
            this.chSortbyPGNType.UseVisualStyleBackColor = true;
            this.chSortbyPGNType.CheckedChanged += new System.EventHandler(this.chSortbyPGNType_CheckedChanged);
            // 
            // lbPreDefine
            // 
            resources.ApplyResources(this.lbPreDefine, "lbPreDefine");
            this.lbPreDefine.Name = "lbPreDefine";
            // 
            // cbPGNType
            // 
            this.cbPGNType.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.cbPGNType.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.cbPGNType.DropDownWidth = 240;
            resources.ApplyResources(this.cbPGNType, "cbPGNType");
            this.cbPGNType.FormattingEnabled = true;
            this.cbPGNType.Name = "cbPGNType";
            this.cbPGNType.SelectedIndexChanged += new System.EventHandler(this.cbPGNType_SelectedIndexChanged);
            // 
            // SAEJ1939_StructureDataType
            // 
            this.Controls.Add(this.cbPGNType);
            this.Controls.Add(this.chSortbyPGNType);
            this.Controls.Add(this.lbPreDefine);
            this.Controls.Add(this.udPriority);
            this.Controls.Add(this.lbPriority);
            this.Controls.Add(this.tbDescription);
            this.Controls.Add(this.lbDescription);
            this.Controls.Add(this.udLength);
            this.Controls.Add(this.udPGN);
            this.Controls.Add(this.lbPGN);
            this.Controls.Add(this.lbLength);
            this.Controls.Add(this.dataGridView_memberList);
            this.Name = "SAEJ1939_StructureDataType";
            resources.ApplyResources(this, "$this");
            this.Controls.SetChildIndex(this.dataGridView_memberList, 0);
            this.Controls.SetChildIndex(this.lbLength, 0);
            this.Controls.SetChildIndex(this.lbPGN, 0);
            this.Controls.SetChildIndex(this.udPGN, 0);
            this.Controls.SetChildIndex(this.udLength, 0);
            this.Controls.SetChildIndex(this.lbDescription, 0);
            this.Controls.SetChildIndex(this.tbDescription, 0);
            this.Controls.SetChildIndex(this.lbPriority, 0);
            this.Controls.SetChildIndex(this.udPriority, 0);
            this.Controls.SetChildIndex(this.lbPreDefine, 0);
            this.Controls.SetChildIndex(this.chSortbyPGNType, 0);
            this.Controls.SetChildIndex(this.cbPGNType, 0);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_memberList)).EndInit();
            this.contextMenuStrip_memberList.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.udPGN)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udLength)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udPriority)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// 初始化控制項內容
        /// </summary>
        protected override void InitializeControls()
        {

            // OldDataType is null when a new type is being created. Info keeps the PGN in bits 14
            // and up, masked to 18 bits, and the priority in bits 1 to 3. For example, Info =
            // (1000 << 14) | 6 gives PGN 1000 and priority 3. The masks keep the values within the
            // up-down maximums of 262143 and 7.
            if (OldDataType != null)
            {
                udPGN.Value = ((OldDataType.Info >> 14) & 0x3FFFF);
                udPriority.Value = (decimal)((OldDataType.Info >> 1) & 0x7);
            }

            // The cast throws if TagFile is not a SAEJ1939_TagFile.
            SAEJ1939TagFile = (SAEJ1939_TagFile)TagFile;

            // The definition file loads once per tag file object, and the flag is set only on
            // success. On failure the method returns early, so the type column, sort mode, context
            // menu and PGN combo stay uninitialized.
            if (SAEJ1939TagFile._PGNDATFileLoaded == false) // load DAT file of PGN conversion
            {
                if (SAEJ1939TagFile.LoadPGNDATFile())
                    SAEJ1939TagFile._PGNDATFileLoaded = true;
                else
                    return;
            }

            // initialize controls
            InitializeGridColumns();

            // Sort mode is applied after the columns are set up, so the _EnableSort setting
            // overrides the designer's Automatic sort mode on each column.
            InitializeGridSortMode();

            // Depends on _EnableSort, which decides whether the move items stay in the menu.
            InitializeContextMenuStrip();


            // Passes the tag file's stored sort choice; chSortbyPGNType is then checked to match
            // it without a second rebuild.
            UpdatePGNTypeCombo(SAEJ1939TagFile._SortPGNTypesByName); // update combobox

        }

        /// <summary>
        /// 初始化表格內容
        /// </summary>
        protected virtual void InitializeGridColumns()
        {
            // Clearing first keeps repeated calls from adding the basic types twice.
            dataTypeList.Clear();
            foreach (TagDataType.TypeID tp in TagFile.GetSupportedBasicDataTypeIDs())
            {
                dataTypeList.Add(new DataTypeItem(tp));
            }
            List<DataTypeItem> customizedDataType = new List<DataTypeItem>();
            // The first tag-file type whose name equals the edited type is skipped, and only that
            // one. Later entries are still checked, and only STRING types are offered as custom
            // member types.
            bool isFindCurrentType = false;
            foreach (TagDataType tp in TagFile.DataTypes)
            {
                //If encouter itself, stop adding and skip
                if ((isFindCurrentType == false) && (OldDataType != null) && (OldDataType.Name == tp.Name))
                    isFindCurrentType = true;
                else if (tp.Type == (uint)TagDataType.TypeID.STRING)
                    customizedDataType.Add(new DataTypeItem((TagDataType.TypeID)TagFile.GetDataTypeNo(tp.Name), tp.Name));

            }
            // Only the custom types are sorted; basic types keep the order returned by
            // GetSupportedBasicDataTypeIDs.
            customizedDataType.Sort(new DataTypeItem.DataTypeItemComparer());
            dataTypeList.AddRange(customizedDataType);

            // Cell values become DataTypeItem.TypeID values while TypeName is displayed.
            // MemberList reads the TypeID back as the member type and the display text as the type
            // name.
            ColumnDatatype.DataSource = dataTypeList;
            ColumnDatatype.ValueMember = "TypeID";
            ColumnDatatype.DisplayMember = "TypeName";
            // Widens the drop-down to fit the longest type name.
            ExpandWidthList(ColumnDatatype);

            // Expand the last column to the width of the row
            int expandWidth = dataGridView_memberList.Width - 2 - SystemInformation.VerticalScrollBarWidth - dataGridView_memberList.RowHeadersWidth;
            // The last column gets whatever width the other columns leave. For example, a 600 px
            // grid with a 17 px scrollbar and 41 px row headers leaves 540 px; if the first six
            // columns take 420 px, the last gets 120 px.
            for (int i = 0; i < dataGridView_memberList.Columns.Count - 1; ++i)
                expandWidth -= dataGridView_memberList.Columns[i].Width;
            dataGridView_memberList.Columns[dataGridView_memberList.Columns.Count - 1].Width = expandWidth;
        }

        /// <summary>
        /// 展開List大小
        /// </summary>
        protected virtual void ExpandWidthList(DataGridViewComboBoxColumn ctrl)
        {
            // Starting from the column width keeps the drop-down at least as wide as the column.
            int iWidth = ctrl.Width;

            // The Graphics comes from this control and is disposed once every item has been
            // measured.
            Graphics gfx = CreateGraphics();
            foreach (object o in ctrl.Items)
            {
                SizeF size = new SizeF();
                string text = string.Empty;

                // Items may be DataTypeItem objects, measured through ToString, or plain strings.
                DataTypeItem di = o as DataTypeItem;
                if (di == null)
                    text = o as string;
                else
                    text = di.ToString();

                // Measured with the grid's font, so the width matches the text the cells show.
                size = gfx.MeasureString(text, ctrl.DataGridView.Font);
                // Keeps the largest width seen so far.
                iWidth = iWidth < size.Width ? (int)size.Width : iWidth;
            }
            gfx.Dispose();
            ctrl.DropDownWidth = iWidth;
        }

        /// <summary>
        /// 初始化表格排列模式
        /// </summary>
        protected virtual void InitializeGridSortMode()
        {
            // Covers every column, overriding the per-column sort modes set in the designer.
            foreach (DataGridViewColumn col in dataGridView_memberList.Columns)
            {
                if (_EnableSort == true)
                    col.SortMode = DataGridViewColumnSortMode.Automatic;
                else
                    col.SortMode = DataGridViewColumnSortMode.NotSortable;
            }
        }

        /// <summary>
        /// 初始化表格Popup Menu
        /// </summary>
        protected virtual void InitializeContextMenuStrip()
        {
            // update up/download display
            if (_EnableSort == true && contextMenuStrip_memberList != null)
            {
                // With sorting on, rows can be reordered only by sorting. Setting EnableSort later
                // does not put these items back, because its setter only reapplies the sort mode.
                contextMenuStrip_memberList.Items.Remove(ToolStripMenuItem_move_up);
                contextMenuStrip_memberList.Items.Remove(ToolStripMenuItem_move_down);
            }
        }

        /// <summary>
        /// 設定現在目前的Tag Data
        /// </summary>
        protected override void SetCurrentDataTypeInfo()
        {
            // OldDataType must be non-null here. Member 0 of the list is the byte-array header
            // that carries the description and total length; members 1 and on map to grid rows 0
            // and on.
            StructureInfo structInfo = OldDataType.SubInfo as StructureInfo;
            if (structInfo != null)
            {
                // Rows are added ahead of the new row, one fewer than the member count because the
                // header gets no row; 4 members give 3 rows.
                if (structInfo.MemberList.Count > 1)
                    dataGridView_memberList.Rows.Add(structInfo.MemberList.Count - 1);
                int i = 0;
                foreach (TagInfo info in structInfo.MemberList)
                {
                    if (i == 0)     // description and length
                    {
                        tbDescription.Text = info.Comment;
                        // The length is the array's upper bound plus one, taken from the header's
                        // type.
                        udLength.Value = GetArrayLength(info);
                    }
                    else            // is member list
                    {
                        dataGridView_memberList.Rows[i - 1].Cells[(int)ColumnIndex.MemberName].Value   = info.Name; // member name
                        dataGridView_memberList.Rows[i - 1].Cells[(int)ColumnIndex.DataType].Value     = (BradeVel.BaseClasses.EditDriver.Def.TypeID)info.Type; // member datatype
                        dataGridView_memberList.Rows[i - 1].Cells[(int)ColumnIndex.Description].Value  = info.Comment; // member description
                        int length = SAEJ1939_TAG_Def.GetSPNLength(info);
                        dataGridView_memberList.Rows[i - 1].Cells[(int)ColumnIndex.Length].Value       = length; // member length
                        // The stored offset is in bits: byte offset = offset >> 3, masked to 11
                        // bits, and bit offset = offset & 7. For example, offset 21 gives byte 2,
                        // bit 5.
                        dataGridView_memberList.Rows[i - 1].Cells[(int)ColumnIndex.ByteOffset].Value   = (SAEJ1939_TAG_Def.GetOffset(info) >> 3) & 0x7ff; // byte offset
                        dataGridView_memberList.Rows[i - 1].Cells[(int)ColumnIndex.BitOffset].Value    = SAEJ1939_TAG_Def.GetOffset(info) & 0x07; // bit offset
                        // When this flag is set, the type cell shows the scaled type, so the cell
                        // is locked just below.
                        dataGridView_memberList.Rows[i - 1].Cells[(int)ColumnIndex.ConversionEnable].Value = SAEJ1939_TAG_Def.GetConversionFlag(info); // Conversion

                        // if conversion is enabled, the data type cell is disabled
                        dataGridView_memberList.Rows[i - 1].Cells[(int)ColumnIndex.DataType].ReadOnly = SAEJ1939_TAG_Def.GetConversionFlag(info);
                    }
                    // The counter advances for the header too, which keeps row index i - 1 aligned
                    // with member i.
                    ++i;
                }
            }
        }

        /// <summary>
        /// 取得Array長度
        /// </summary>
        private int GetArrayLength(TagInfo ArrayMember)
        {
            // Any failure returns 0: an unknown type name, a sub info that is not an ArrayInfo, or
            // an empty dimension list.
            try
            {
                TagDataType datatype = TagFile.GetDataType(ArrayMember.TypeName);
                ArrayInfo arrayInfo = (ArrayInfo)datatype.SubInfo;
                BradeVel.BaseClasses.EditDriver.TagData.ArrayInfo.DimensionInfo dimInfo = (ArrayInfo.DimensionInfo)arrayInfo.DimensionList[0];
                // A zero-based bound of N - 1 means N elements; BYTE[0..7] gives 8.
                return dimInfo.UpperBound + 1;
            }
            catch { return 0; }
        }

        /// <summary>
        /// Override from BaseTypeControl
        /// </summary>
        protected override void SetControlReadOnly()
        {
            // Removing the context menu also takes away add, delete and move.
            dataGridView_memberList.ReadOnly = true;
            dataGridView_memberList.ContextMenuStrip = null;

            // disable inputs
            udPGN.Enabled = false;
            udLength.Enabled = false;
            udPriority.Enabled = false;
            tbDescription.Enabled = false;
            // Only the input controls are disabled; the sort checkbox stays usable.
            cbPGNType.Enabled = false; // grey combobox
        }

        /// <summary>
        /// 設定預設值
        /// </summary>
        protected override void SetDefaultDataTypeInfo()
        {
        }

        /// <summary>
        /// 設定Infomation Label位置
        /// </summary>
        protected override void SetInfomationLabel()
        {
            // The saved anchor is restored in finally, even if the base call throws.
            AnchorStyles settingAnchor = dataGridView_memberList.Anchor;
            try
            {
                // Since the paramter setting of this dialog has extended to lower part of form we need to change the anchor
                // of dataGridView_memberList before invoking the method to make the information in expected place.
                dataGridView_memberList.Anchor = dataGridView_memberList.Anchor ^ AnchorStyles.Bottom;
                base.SetInfomationLabel();
            }
            finally // Set back the anchor of dataGridView_memberList
            {
                dataGridView_memberList.Anchor = settingAnchor;
            }
        }

        /// <summary>
        /// GetTagDataTypeAdditionalInfo from BaseDataTypeControl
        /// </summary>
        protected override void GetTagDataTypeAdditionalInfo(ref TagDataType datatype)
        {
            // A fresh StructureInfo replaces any sub info the type already had.
            StructureInfo structinfo = datatype.CreateSubInfo(TagDataType.TypeID.STRUCTURE) as StructureInfo;
            structinfo.AdditionalInfo = 0;
            // Reading MemberList can add a new BYTE array type to the tag file as a side effect.
            structinfo.MemberList = MemberList;
            datatype.SubInfo = structinfo;

            // get control parameter from Form
            datatype.Info |= (uint)udPGN.Value << 14;
            // With the line above, this reverses the unpacking in InitializeControls: the PGN goes
            // to bit 14 and up, and the priority to bits 1 to 3. PGN 1000 with priority 3 ORs in
            // 16384000 | 6.
            datatype.Info |= (uint)udPriority.Value << 1;
        }
        /// <summary>
        /// 把所有的Member資料轉換到ArrayList
        /// </summary>
        protected virtual ArrayList MemberList
        {
            get
            {
                ArrayList ary = new ArrayList();

                // The header entry is named ARRAY and typed as a byte array sized by udLength; a
                // length of 8 gives "BYTE[0..7]".
                TagInfo tinfo = TagFile.NewTagInfoHelper();
                tinfo.Name = "ARRAY";
                tinfo.TypeName = "BYTE[0.." + ((int)udLength.Value - 1).ToString() + "]";


                // if data type BYTE[0..udLength.Value - 1] does not exist, create a new one
                if (TagFile.GetDataTypeNo(tinfo.TypeName) == 0)
                {
                    // A type number of 0 means the tag file has no such array type yet, so one is
                    // built and registered before it is referenced.
                    TagDataType tdt = null;
                    tdt = TagFile.NewTagDataTypeHelper();
                    tdt.Name = tinfo.TypeName;
                    tdt.Type = (uint)TagDataType.TypeID.ARRAY;
                    ArrayInfo ari = tdt.CreateSubInfo(TagDataType.TypeID.ARRAY) as ArrayInfo;

                    // The element type is resolved through the tag file, so BYTE must already be a
                    // known type.
                    ari.BaseType = TagFile.GetDataTypeNo("BYTE");
                    ari.BaseTypeName = TagFile.GetDataTypeName(ari.BaseType);

                    BradeVel.BaseClasses.EditDriver.TagData.ArrayInfo.DimensionInfo dimInfo = new BradeVel.BaseClasses.EditDriver.TagData.ArrayInfo.DimensionInfo();
                    dimInfo.LowerBound = 0;
                    // The upper bound is length minus one, matching how GetArrayLength reads it
                    // back.
                    dimInfo.UpperBound = (int)udLength.Value - 1;

                    ari.DimensionList.Add(dimInfo);
                    tdt.SubInfo = ari;
                    // Registers the new type together with its address info list.
                    TagFile.AddTagDataType(tdt, TagFile.GetAddressInfoList(tdt), true);
                }

                // Looked up again so the header refers to the type number that is now registered,
                // whether it already existed or was just added.
                tinfo.Type = TagFile.GetDataTypeNo(tinfo.TypeName);

                tinfo.Comment = tbDescription.Text;
                // Marks that the header carries a comment.
                tinfo.SetCommentFlag();

                ary.Add(tinfo);

                // Rows are read in display order, so sorting the grid changes the member order
                // that gets saved.
                foreach (DataGridViewRow row in dataGridView_memberList.Rows)
                {
                    //Skip empty rows.
                    if (row.IsNewRow || row.Cells[(int)ColumnIndex.DataType].Value == null) continue;

                    tinfo = TagFile.NewTagInfoHelper();
                    tinfo.Name = Convert.ToString(row.Cells[(int)ColumnIndex.MemberName].Value);
                    // The cell holds the TypeID chosen through ValueMember; the unboxing cast
                    // throws if the cell holds any other kind of value.
                    tinfo.Type = (uint)row.Cells[(int)ColumnIndex.DataType].Value;
                    // The type name is taken from the displayed text only when that text is a
                    // string.
                    if (row.Cells[(int)ColumnIndex.DataType].FormattedValue is string)
                        tinfo.TypeName = row.Cells[(int)ColumnIndex.DataType].FormattedValue as string;
                    if (row.Cells[(int)ColumnIndex.Description].Value is string)
                    {
                        tinfo.Comment = row.Cells[(int)ColumnIndex.Description].Value as string;
                        tinfo.SetCommentFlag();
                    }
                    // An empty number cell counts as its column's minimum, as the cell reads an empty entry.
                    SAEJ1939_TAG_Def.SetSPNLength(tinfo, UInt16.Parse((row.Cells[(int)ColumnIndex.Length].Value ?? ColumnLength.Minimum).ToString()));
                    uint byteOffset = uint.Parse((row.Cells[(int)ColumnIndex.ByteOffset].Value ?? ColumnByteOffset.Minimum).ToString());
                    uint bitOffset = uint.Parse((row.Cells[(int)ColumnIndex.BitOffset].Value ?? ColumnBitOffset.Minimum).ToString());
                    // Packs the offset as byte * 8 + bit, the reverse of the split used when
                    // loading; byte 2, bit 5 gives 21.
                    SAEJ1939_TAG_Def.SetOffset(tinfo, (byteOffset << 3) + (bitOffset & 0x07));

                    // The conversion flag is written only when the cell holds a bool; otherwise
                    // the new TagInfo's default stays.
                    if (row.Cells[(int)ColumnIndex.ConversionEnable].Value is bool)
                        SAEJ1939_TAG_Def.SetConversionFlag(tinfo, (bool)row.Cells[(int)ColumnIndex.ConversionEnable].Value);

                    ary.Add(tinfo);
                }
                // The header is at index 0 and the members follow in row order, the layout
                // SetCurrentDataTypeInfo expects.
                return ary;
            }
        }

        /// <summary>
        /// 顯示新增Data Type時的錯誤
        /// </summary>
        public override void NotifyAddTagDataTypeError(uint errorCode, TagDataType dataType)
        {
            TagInfo errorMemberInfo;
            // Only codes 28 and 29 get feedback here; all other codes are ignored.
            switch (errorCode)
            {
                case 28:    // 重複的Member名稱
                case 29:    // T具有含有本身Type的成員
                    if (dataType.SubInfo is StructureInfo)
                    {
                        (dataType.SubInfo as StructureInfo).IsValid(out errorMemberInfo);
                        string errorMessage = TagDef.GetErrorString(errorCode, "");
                        ShowErrorIcon(errorMemberInfo, errorMessage);
                    }
                    break;
            }
        }
        /// <summary>
        /// Display datagridview error icon in specific row
        /// </summary>
        /// <param name="errorMemberInfo">ErrorMemberInfo</param>
        protected virtual void ShowErrorIcon(TagInfo errorMemberInfo, string errorMessage)
        {
            // Clearing the selection first means only the faulting row ends up selected.
            foreach (DataGridViewRow row in dataGridView_memberList.SelectedRows)
                row.Selected = false;

            foreach (DataGridViewRow row in dataGridView_memberList.Rows)
            {
                // Only the first row whose name cell holds a string equal to the member's name is
                // marked.
                if (!row.IsNewRow && row.Cells[(int)ColumnIndex.MemberName].Value is string && errorMemberInfo.Name == row.Cells[(int)ColumnIndex.MemberName].Value as string)
                {
                    row.Selected = true;
                    dataGridView_memberList.FirstDisplayedScrollingRowIndex = row.Index;
                    // The error text is set after the row is selected, because selecting raises
                    // RowStateChanged, whose handler clears ErrorText.
                    row.ErrorText = errorMessage;
                    break;
                }
            }
        }

        /// <summary>
        /// 設定dataGridView_memberList預設中的值。
        /// </summary>
        protected virtual void dataGridView_memberList_DefaultValuesNeeded(object sender, DataGridViewRowEventArgs e)
        {
        }

        protected virtual DataTypeItem DefaultDatatype
        {
            get
            {
                DataTypeItem retDatatype = null;
                // Returns the first entry of dataTypeList, the first basic type, and falls back to
                // a default DataTypeItem.
                if (dataTypeList != null && dataTypeList[0] != null)
                    retDatatype = dataTypeList[0];
                else
                    retDatatype = new DataTypeItem();
                return retDatatype;
            }
        }

        protected virtual void dataGridView_memberList_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
        {
            // Any row state change, selection included, clears the error icon that ShowErrorIcon
            // set.
            e.Row.ErrorText = null;
        }

        private void dataGridView_memberList_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            // Every insert, including the bulk adds when loading, rechecks the row limit.
            dataGridView_memberList_ChangeRowCount();
        }

        private void dataGridView_memberList_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            dataGridView_memberList_ChangeRowCount();
        }

        /// <summary>
        /// Disable input when number of rows reaches limit.
        /// </summary>
        protected void dataGridView_memberList_ChangeRowCount()
        {
            // With no new row, there is nothing to lock or unlock.
            if (dataGridView_memberList.NewRowIndex < 0)   // Mono's grid drops its new row for a moment while it rebinds
                return;
            DataGridViewRow newRow = dataGridView_memberList.Rows[dataGridView_memberList.NewRowIndex];
            // RowCount includes the new row. At 65535 rows or fewer the new row stays editable; at
            // 65536 it is locked and greyed, which caps the grid at 65535 members.
            if (dataGridView_memberList.RowCount <= UInt16.MaxValue)
            {
                if (newRow.ReadOnly)
                {
                    newRow.ReadOnly = false;
                    foreach (DataGridViewCell cell in newRow.Cells)
                        cell.Style.BackColor = newRow.DefaultCellStyle.BackColor;
                }
            }
            else
            {
                if (!newRow.ReadOnly)
                {
                    newRow.ReadOnly = true;
                    foreach (DataGridViewCell cell in newRow.Cells)
                        cell.Style.BackColor = SystemColors.Control;
                }
            }
        }

        protected void contextMenuStrip_memberList_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            bool canAddRow = false;
            // Adding a member needs exactly one selected row and the same row limit as
            // dataGridView_memberList_ChangeRowCount.
            if (dataGridView_memberList.SelectedRows.Count == 1 && dataGridView_memberList.RowCount <= UInt16.MaxValue)
                canAddRow = true;
            toolStripMenuItem_add_member.Enabled = canAddRow;
        }

        /// <summary>
        /// Add a row at selected row index
        /// </summary>
        protected virtual void toolStripMenuItem_add_member_Click(object sender, EventArgs e)
        {
            if (dataGridView_memberList.SelectedRows.Count > 0) {
                // Only name and type are filled. The other cells stay null, so MemberList reads
                // them as the column minimums.
                object[] newRow = new object[2] { string.Empty, DefaultDatatype.TypeID};
                // The new row goes in above the first selected row and pushes it down.
                dataGridView_memberList.Rows.Insert(dataGridView_memberList.SelectedRows[0].Index, newRow);
            }

        }

        /// <summary>
        /// Delete the selected row
        /// </summary>
        protected virtual void toolStripMenuItem_delete_member_Click(object sender, EventArgs e)
        {
            if (dataGridView_memberList.SelectedRows.Count > 0)
            {
                foreach (DataGridViewRow row in dataGridView_memberList.SelectedRows)
                {
                    // The new row is skipped because it cannot be removed.
                    if (!row.IsNewRow)
                        dataGridView_memberList.Rows.Remove(row);
                }
            }
        }

        protected void toolStripMenuItem_move_up_Click(object sender, EventArgs e)
        {
            if (dataGridView_memberList.SelectedRows.Count > 0)
            {
                // Rows are handled top to bottom, and a row whose upper neighbour is selected
                // stays put. A selected block therefore moves up as a whole, or not at all when it
                // touches row 0. Swaps exchange values and selection rather than row objects, so
                // each list entry keeps its original index.
                foreach (DataGridViewRow row in GetSortedRows(dataGridView_memberList.SelectedRows))
                {
                    //Don't move the new row and the first row, and also the upper row should not be selected .
                    if (!row.IsNewRow && row.Index > 0 && !dataGridView_memberList.Rows[row.Index - 1].Selected)
                        SwapdataGridViewRow(row.Index, row.Index - 1);
                }
            }
        }
        protected void toolStripMenuItem_move_down_Click(object sender, EventArgs e)
        {
            if (dataGridView_memberList.SelectedRows.Count > 0)
            {
                // Rows are handled bottom to top for the same reason. The last data row's lower
                // neighbour is the new row, which SwapdataGridViewRow refuses to swap with.
                foreach (DataGridViewRow row in GetReverseSortedRows(dataGridView_memberList.SelectedRows))
                {
                    //Don't move the new row and the last row, and also the lower row should not be selected .
                    if (!row.IsNewRow && row.Index < dataGridView_memberList.Rows.Count && !dataGridView_memberList.Rows[row.Index + 1].Selected)
                        SwapdataGridViewRow(row.Index, row.Index + 1);
                }
            }
        }
        protected virtual List<DataGridViewRow> GetSortedRows(DataGridViewSelectedRowCollection selectedRows)
        {
            return SortSelectedRows(selectedRows, false);
        }
        protected virtual List<DataGridViewRow> GetReverseSortedRows(DataGridViewSelectedRowCollection selectedRows)
        {
            return SortSelectedRows(selectedRows, true);
        }
        /// <summary>
        /// The SortedList maps row index to position within the selection, so its values come out
        /// in row order. A selection made in the order 5, 2, 7 gives keys 2, 5, 7 and values 1, 0,
        /// 2, so rows 2, 5 and 7 are returned.
        /// </summary>
        protected virtual List<DataGridViewRow> SortSelectedRows(DataGridViewSelectedRowCollection selectedRows, bool reverse)
        {
            List<DataGridViewRow> sortedRowList = new List<DataGridViewRow>();
            if (selectedRows != null)
            {
                SortedList rowidList = new SortedList(selectedRows.Count);
                int rid = 0;
                foreach (DataGridViewRow row in selectedRows)
                {
                    rowidList.Add(row.Index, rid);
                    rid++;
                }
                foreach (int i in rowidList.Values)
                {
                    sortedRowList.Add(selectedRows[i]);
                }
                if (reverse)
                {
                    sortedRowList.Reverse();
                }
            }
            return sortedRowList;
        }

        protected virtual void SwapdataGridViewRow(int source, int destination)
        {
            int colIndex = 0;
            DataGridViewRow srcRow = dataGridView_memberList.Rows[source];
            DataGridViewRow dstRow = dataGridView_memberList.Rows[destination];

            //Exchange row only when both rows exist and are not new rows.
            if ((srcRow != null) && (dstRow != null) && !srcRow.IsNewRow && !dstRow.IsNewRow)
            {
                foreach (DataGridViewCell cell in srcRow.Cells)
                {
                    // Only values are exchanged, matched by column position; per-cell properties
                    // such as ReadOnly stay at their position.
                    object swap = cell.Value;
                    cell.Value = dstRow.Cells[colIndex].Value;
                    dstRow.Cells[colIndex].Value = swap;
                    colIndex++;
                }
                // Selection is swapped too, so the moved row stays highlighted at its new index.
                bool value = srcRow.Selected;
                srcRow.Selected = dstRow.Selected;
                dstRow.Selected = value;
            }
        }


        #region ---Conversion修改程式碼---
        /// <summary>
        /// open conversion setting
        /// </summary>
        private void dataGridView_memberList_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dgv = (DataGridView)sender;

            // show only the currently invoked dialog
            if ((dgv.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn) && e.RowIndex >= 0 && !dataGridView_memberList.Rows[e.RowIndex].IsNewRow)
            {
                // Only the conversion column opens the dialog; other checkbox clicks do nothing.
                if(e.ColumnIndex == (int)ColumnIndex.ConversionEnable) 
                {
                    TagDataType.TypeID rawDataType = TagDataType.TypeID.UNKNOWN;
                    try {
                        // If the type cell cannot be cast, for instance when it is empty, no
                        // dialog opens.
                        rawDataType = (TagDataType.TypeID)dataGridView_memberList.Rows[e.RowIndex].Cells[1].Value; // data type
                    } catch { return; }
                    string rawDataTypeStr = dataGridView_memberList.Rows[e.RowIndex].Cells[1].FormattedValue.ToString(); // data type
                    // Types whose display name starts with STRING are left out of conversion.
                    if (rawDataTypeStr.Length >= 6 && rawDataTypeStr.Substring(0, 6) == "STRING") // *** 怕不確定會不會有問題先把STRING拿掉吧 ***
                        return;

                    // A member with no SPN cannot be keyed, so no dialog opens.
                    if (dataGridView_memberList.Rows[e.RowIndex].Cells[0].Value == null) // no SPN to keep the conversion under
                        return;
                    string SPN = dataGridView_memberList.Rows[e.RowIndex].Cells[0].Value.ToString(); //SPN
                    // The key joins the current PGN and the SPN; PGN 1000 with SPN 84 gives
                    // "1000.84". Rules stay under the PGN that was set when they were edited.
                    string key = udPGN.Value.ToString() + '.' + SPN;

                    ConversionInfo ci;
                    // An existing rule is the same object stored in the dictionary, and the dialog
                    // edits it in place.
                    if (SAEJ1939TagFile._ConversionData.ContainsKey(key))
                        ci = (ConversionInfo)SAEJ1939TagFile._ConversionData[key];
                    else // if new conversion rule is created
                    {
                        ci = new ConversionInfo(rawDataType);
                    }
                    // initalize float type
                    ci.FloatType = ci.ScaledDataType == (int)TagDataType.TypeID.REAL ? true : false;
                    // The copy is taken after FloatType is set and before the dialog, so a cancel
                    // can put the earlier state back.
                    ConversionInfo oldCi = ci.Clone();
                    
                    // CanEdit is passed so the dialog can be opened for viewing only.
                    SAEJ1939_ConversionSettings frmDialog = new SAEJ1939_ConversionSettings(ci, CanEdit); // initalize dialog

                    // overwrite form value
                    frmDialog.tbSPN.Text = SPN;
                    // A missing description makes ToString throw, and the dialog then gets an
                    // empty string.
                    try{frmDialog.tbDescription.Text = dataGridView_memberList.Rows[e.RowIndex].Cells[2].Value.ToString();}
                    catch{frmDialog.tbDescription.Text = "";}

                    if (frmDialog.ShowDialog(this) == DialogResult.OK)
                    {
                        // Stores the edited rule, which also adds a new rule to the dictionary.
                        SAEJ1939TagFile._ConversionData[key] = ci; // overwrite new conversion values

                        if (ci.Enabled)
                        {
                            // With conversion on, the member shows the scaled type and its type
                            // cell is locked, matching how SetCurrentDataTypeInfo loads it.
                            dataGridView_memberList.Rows[e.RowIndex].Cells[6].Value = true;
                            dataGridView_memberList.Rows[e.RowIndex].Cells[1].Value = (BradeVel.BaseClasses.EditDriver.Def.TypeID)ci.ScaledDataType; // return scaled type
                            dataGridView_memberList.Rows[e.RowIndex].Cells[1].ReadOnly = true;
                        }
                        else
                        {
                            // With conversion off, the raw type is restored and the type cell can
                            // be edited again.
                            dataGridView_memberList.Rows[e.RowIndex].Cells[6].Value = false;
                            dataGridView_memberList.Rows[e.RowIndex].Cells[1].Value = (BradeVel.BaseClasses.EditDriver.Def.TypeID)ci.RawDataType;
                            dataGridView_memberList.Rows[e.RowIndex].Cells[1].ReadOnly = false;
                        }
                    }
                    else
                    {
                        // On cancel the copy is stored under the key; for a rule that did not
                        // exist before, this still adds an entry.
                        SAEJ1939TagFile._ConversionData[key] = oldCi; // reset conversion value if cancelled
                    }
                    // The dialog is disposed on both outcomes.
                    frmDialog.Dispose();
                }
            }
        }
        #endregion

        #region ---Use Pre-Defin PGN Support---
        /// <summary>
        /// Enable sorting by columns
        /// </summary>
        public virtual bool EnableSort
        {
            get
            {
                return _EnableSort;
            }
            set
            {
                // The sort mode is reapplied at once; the context menu is left as it is.
                _EnableSort = value;
                InitializeGridSortMode();
            }
        }
        /// <summary>
        /// Used to update PGN Type combobox after DAT file loaded and when changing Sorting mode.
        /// </summary>
        /// <param name="bSortbyPGNType"></param>
        private void UpdatePGNTypeCombo(bool bSortbyPGNType)
        {
            // Items is rebuilt from scratch; Sorted makes the combo sort its strings
            // alphabetically.
            cbPGNType.Items.Clear();
            cbPGNType.Sorted = bSortbyPGNType;
            string emptyTxt = "Please select PGN from list";
            // The prompt changes when the definition file gave no predefined PGNs.
            if (SAEJ1939TagFile._PGNTagList.Count < 1)
                emptyTxt = "No PreDefined PGNs found!";
            // _PGNTagList and _PGNTypeList run in parallel, with the same index for the same PGN.
            for (int i = 0; i < SAEJ1939TagFile._PGNTagList.Count; i++) // fill in combobox
            {
                TagInfo ti = (TagInfo)SAEJ1939TagFile._PGNTagList[i];
                TagDataType tdt = (TagDataType)SAEJ1939TagFile._PGNTypeList[i];
                
                // The leading field decides the order when Sorted is on. With sorting, the type
                // name is padded to 16 and comes first, as in "PGN_X           | 1000      |
                // text". Otherwise the PGN number, padded to 9, comes first in list order.
                string comboStr = bSortbyPGNType ?
                    ti.TypeName.PadRight(16) + " | " + ti.Name.PadRight(9) + " | " + ti.Comment :
                    ti.Name.PadRight(9) + " | " + ti.TypeName.PadRight(16) + " | " + ti.Comment;

                cbPGNType.Items.Add(comboStr);
                _PGNTagComboList[comboStr] = ti; // link combostr to TagInfo
                _PGNTypeComboList[comboStr] = tdt; // link combostr to TagDataType
            }
            // Setting Text shows the prompt without selecting an item, so SelectedIndexChanged
            // does not fire.
            cbPGNType.Text = emptyTxt;
            // Setting Checked can raise CheckedChanged, but that handler rebuilds only when the
            // value differs from the stored choice, so this does not recurse.
            chSortbyPGNType.Checked = bSortbyPGNType;
        }
        /// <summary>
        /// Used to update all controls when a predefined PGN Struct is chosen.
        /// </summary>
        private void cbPGNType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Nothing is selected while the prompt is showing.
            if (cbPGNType.SelectedIndex < 0 || cbPGNType.SelectedItem.ToString() == "")
                return;

            // overwrite coresponding values of control
            TagInfo ti = (TagInfo)_PGNTagComboList[cbPGNType.SelectedItem.ToString()];
            // Overwrites the description with the predefined structure's comment.
            tbDescription.Text = ti.Comment;
            decimal defLength = (decimal)SAEJ1939_TAG_Def.GetPGNLength(ti);
            // A stored length of 0 or less falls back to 8 bytes.
            udLength.Value = defLength > 0 ? defLength : 8;
            udPriority.Value = (decimal)SAEJ1939_TAG_Def.GetPriority(ti);
            // The PGN number is parsed from the entry's name; a non-numeric name throws, and
            // values outside the up-down ranges make the Value setters throw. After this, the
            // parent gets the type name and the grid is emptied down to its new row and refilled
            // from the chosen structure.
            udPGN.Value = decimal.Parse(ti.Name);

            // get corresponding PGNType
            TagDataType tdt = (TagDataType)_PGNTypeComboList[cbPGNType.SelectedItem.ToString()];

            // set data type name in main form.
            _Parent.SetDataTypeName(ti.TypeName);
            
            // clear Datagridview
            while (!dataGridView_memberList.Rows[0].IsNewRow)
                dataGridView_memberList.Rows.RemoveAt(0);

            // update datagridview
            UpdateMemberList(tdt);            
        }
        /// <summary>
        /// Used to update member list
        /// </summary>
        private void UpdateMemberList(TagDataType PGNType)
        {
            // Uses the same member layout as SetCurrentDataTypeInfo, but the header entry is
            // skipped here and type cells are not locked. The caller must empty the grid first so
            // that row i - 1 lines up with member i.
            StructureInfo structInfo = PGNType.SubInfo as StructureInfo;
            if (structInfo != null)
            {
                // One row per non-header member; 4 members give 3 rows.
                if (structInfo.MemberList.Count > 1)
                    dataGridView_memberList.Rows.Add(structInfo.MemberList.Count - 1);
                int i = 0;
                foreach (TagInfo info in structInfo.MemberList)
                {
                    if (i != 0)     // is member list
                    {
                        dataGridView_memberList.Rows[i - 1].Cells[(int)ColumnIndex.MemberName].Value = info.Name; // member name
                        dataGridView_memberList.Rows[i - 1].Cells[(int)ColumnIndex.DataType].Value = (BradeVel.BaseClasses.EditDriver.Def.TypeID)info.Type; // member datatype
                        dataGridView_memberList.Rows[i - 1].Cells[(int)ColumnIndex.Description].Value = info.Comment; // member description
                        int length = SAEJ1939_TAG_Def.GetSPNLength(info);
                        dataGridView_memberList.Rows[i - 1].Cells[(int)ColumnIndex.Length].Value = length; // member length
                        dataGridView_memberList.Rows[i - 1].Cells[(int)ColumnIndex.ByteOffset].Value = (SAEJ1939_TAG_Def.GetOffset(info) >> 3) & 0x7ff; // byte offset
                        dataGridView_memberList.Rows[i - 1].Cells[(int)ColumnIndex.BitOffset].Value = SAEJ1939_TAG_Def.GetOffset(info) & 0x07; // bit offset
                        // Only the checkbox is set; the conversion rule itself is not looked up or
                        // created here.
                        dataGridView_memberList.Rows[i - 1].Cells[(int)ColumnIndex.ConversionEnable].Value = SAEJ1939_TAG_Def.GetConversionFlag(info); // Conversion
                    }
                    ++i;
                }
            }
        }

        private void chSortbyPGNType_CheckedChanged(object sender, EventArgs e)
        {
            // The guard stops a second rebuild when UpdatePGNTypeCombo sets Checked to the value
            // already stored.
            if (SAEJ1939TagFile._SortPGNTypesByName != chSortbyPGNType.Checked)
            {
                // The choice is stored on the tag file object, so later editors that share it
                // start with the same order.
                SAEJ1939TagFile._SortPGNTypesByName = chSortbyPGNType.Checked;
                UpdatePGNTypeCombo(chSortbyPGNType.Checked);
            }
        }
        #endregion
    }
}
