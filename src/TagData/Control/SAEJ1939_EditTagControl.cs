/*
 * Provides the tag-editing panel for PGN-based tags, extending the base edit control with address,
 * priority, cycle, length, comment and RX/TX/flag fields. Initialize loads the tag file's PGN data
 * file once, then fills the PGN combo from two sources: struct data types in the tag file, and the
 * tag file's parallel PGN tag and type lists. Two hashtables keyed by the combo's display text
 * hold a template tag and a data type for each entry. Choosing an entry copies its template into
 * the fields, naming the tag "<address>_<PGN>". AddTag registers or resizes the PGN struct's
 * byte-array and string member types before calling the base AddTag.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;


using BradeVel.BaseClasses.EditDriver;
using BradeVel.BaseClasses.EditDriver.TagData;
using BradeVel.BaseClasses.EditDriver.TagData.Control;

namespace BradeVel.Drivers.SAEJ1939.TagData.Control
{
	public class SAEJ1939_EditTagControl : EditTagControl
	{	
		#region Variables
		private System.Windows.Forms.Label _CommentTitle;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.NumericUpDown udAddress;
		private System.Windows.Forms.NumericUpDown udPriority;
		private System.Windows.Forms.NumericUpDown udCycle;
		private System.Windows.Forms.ComboBox cbPGNType;
		private System.Windows.Forms.NumericUpDown udLength;
		private System.Windows.Forms.TextBox _CommentTxt;
		private System.Windows.Forms.Label label5;
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// The tag file cast in Initialize; it holds the data-file loaded flag, the sort preference
		/// and the parallel PGN tag/type lists.
		/// </summary>
		private SAEJ1939_TagFile SAEJ1939TagFile;
		/// <summary>
		/// Maps each combo display string to a template TagInfo whose Name is the PGN number as
		/// text; identical display strings share one slot.
		/// </summary>
		private Hashtable _PGNTagComboList;
		/// <summary>
		/// Maps the same display strings to the TagDataType that AddTag registers or resizes.
		/// </summary>
		private Hashtable _PGNTypeComboList;
        /// <summary>
        /// When checked, display strings lead with the type name and the combo list is sorted.
        /// </summary>
        private CheckBox chSortbyPGNType;
        private CheckBox chAddRXList;
        private CheckBox chAddTXList;
        private CheckBox chRMW;
        private CheckBox chRR;
        private CheckBox chErrRead;
		#endregion

		#region [ Exit ]
        /// <summary>
        /// 廃棄処理
        /// </summary>
        /// <param name="disposing">boolean</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
		#endregion

        #region [ CreatePart ]
        /// <summary>
        /// プライベート コンテナの初期化
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SAEJ1939_EditTagControl));
            this._CommentTitle = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.udAddress = new System.Windows.Forms.NumericUpDown();
            this.udPriority = new System.Windows.Forms.NumericUpDown();
            this.udCycle = new System.Windows.Forms.NumericUpDown();
            this.cbPGNType = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.udLength = new System.Windows.Forms.NumericUpDown();
            this._CommentTxt = new System.Windows.Forms.TextBox();
            this.chSortbyPGNType = new System.Windows.Forms.CheckBox();
            this.chAddRXList = new System.Windows.Forms.CheckBox();
            this.chAddTXList = new System.Windows.Forms.CheckBox();
            this.chRMW = new System.Windows.Forms.CheckBox();
            this.chRR = new System.Windows.Forms.CheckBox();
            this.chErrRead = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.udAddress)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udPriority)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udCycle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udLength)).BeginInit();
            this.SuspendLayout();
            //
            // _TagNameTitle
            //
            resources.ApplyResources(this._TagNameTitle, "_TagNameTitle");
            //
            // _DataTypeTitle
            //
            resources.ApplyResources(this._DataTypeTitle, "_DataTypeTitle");
            //
            // _TagNameTxt
            //
            resources.ApplyResources(this._TagNameTxt, "_TagNameTxt");
            //
            // _DataTypeList
            //
            this._DataTypeList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            resources.ApplyResources(this._DataTypeList, "_DataTypeList");
            this._DataTypeList.Items.AddRange(new object[] {
            resources.GetString("_DataTypeList.Items"),
            resources.GetString("_DataTypeList.Items1"),
            resources.GetString("_DataTypeList.Items2"),
            resources.GetString("_DataTypeList.Items3"),
            resources.GetString("_DataTypeList.Items4"),
            resources.GetString("_DataTypeList.Items5"),
            resources.GetString("_DataTypeList.Items6"),
            resources.GetString("_DataTypeList.Items7"),
            resources.GetString("_DataTypeList.Items8"),
            resources.GetString("_DataTypeList.Items9"),
            resources.GetString("_DataTypeList.Items10"),
            resources.GetString("_DataTypeList.Items11"),
            resources.GetString("_DataTypeList.Items12"),
            resources.GetString("_DataTypeList.Items13"),
            resources.GetString("_DataTypeList.Items14"),
            resources.GetString("_DataTypeList.Items15"),
            resources.GetString("_DataTypeList.Items16"),
            resources.GetString("_DataTypeList.Items17"),
            resources.GetString("_DataTypeList.Items18")});
            //
            // _ScopeNameTitle
            //
            resources.ApplyResources(this._ScopeNameTitle, "_ScopeNameTitle");
            //
            // _ScopeList
            //
            resources.ApplyResources(this._ScopeList, "_ScopeList");
            //
            // _CommentTitle
            //
            resources.ApplyResources(this._CommentTitle, "_CommentTitle");
            this._CommentTitle.Name = "_CommentTitle";
            //
            // label1
            //
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            //
            // label2
            //
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            //
            // label3
            //
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            //
            // label4
            //
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            //
            // udAddress
            //
            resources.ApplyResources(this.udAddress, "udAddress");
            this.udAddress.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.udAddress.Name = "udAddress";
            this.udAddress.ValueChanged += new System.EventHandler(this.udAddress_ValueChanged);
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
            3,
            0,
            0,
            0});
            //
            // udCycle
            //
            resources.ApplyResources(this.udCycle, "udCycle");
            this.udCycle.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.udCycle.Name = "udCycle";
            this.udCycle.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.udCycle.ValueChanged += new System.EventHandler(this.udCycle_ValueChanged);
            this.udCycle.KeyUp += new System.Windows.Forms.KeyEventHandler(this.udCycle_KeyUp);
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
            // label5
            //
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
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
            //
            // _CommentTxt
            //
            resources.ApplyResources(this._CommentTxt, "_CommentTxt");
            this._CommentTxt.Name = "_CommentTxt";
            //
            // chSortbyPGNType
            //
            resources.ApplyResources(this.chSortbyPGNType, "chSortbyPGNType");
            this.chSortbyPGNType.Name = "chSortbyPGNType";
            this.chSortbyPGNType.UseVisualStyleBackColor = true;
            this.chSortbyPGNType.CheckStateChanged += new System.EventHandler(this.chSortbyPGNType_CheckStateChanged);
            //
            // chAddRXList
            //
            resources.ApplyResources(this.chAddRXList, "chAddRXList");
            this.chAddRXList.Checked = true;
            this.chAddRXList.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chAddRXList.Name = "chAddRXList";
            this.chAddRXList.UseVisualStyleBackColor = true;
            this.chAddRXList.CheckedChanged += new System.EventHandler(this.chAddRXList_CheckedChanged);
            //
            // chAddTXList
            //
            resources.ApplyResources(this.chAddTXList, "chAddTXList");
            this.chAddTXList.Checked = true;
            this.chAddTXList.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chAddTXList.Name = "chAddTXList";
            this.chAddTXList.UseVisualStyleBackColor = true;
            this.chAddTXList.CheckedChanged += new System.EventHandler(this.chAddTXList_CheckedChanged);
            //
            // chRMW
            //
            resources.ApplyResources(this.chRMW, "chRMW");
            this.chRMW.Checked = true;
            this.chRMW.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chRMW.Name = "chRMW";
            this.chRMW.UseVisualStyleBackColor = true;
            //
            // chRR
            //
            resources.ApplyResources(this.chRR, "chRR");
            this.chRR.Checked = true;
            this.chRR.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chRR.Name = "chRR";
            this.chRR.UseVisualStyleBackColor = true;
            this.chRR.CheckStateChanged += new System.EventHandler(this.chRR_CheckStateChanged);
            //
            // chErrRead
            //
            resources.ApplyResources(this.chErrRead, "chErrRead");
            this.chErrRead.Checked = true;
            this.chErrRead.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chErrRead.Name = "chErrRead";
            this.chErrRead.UseVisualStyleBackColor = true;
            //
            // SAEJ1939_EditTagControl
            //
            this.Controls.Add(this.chErrRead);
            this.Controls.Add(this.chRR);
            this.Controls.Add(this.chRMW);
            this.Controls.Add(this.chAddTXList);
            this.Controls.Add(this.chAddRXList);
            this.Controls.Add(this.chSortbyPGNType);
            this.Controls.Add(this._CommentTxt);
            this.Controls.Add(this.udLength);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.cbPGNType);
            this.Controls.Add(this.udCycle);
            this.Controls.Add(this.udPriority);
            this.Controls.Add(this.udAddress);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._CommentTitle);
            this.Name = "SAEJ1939_EditTagControl";
            resources.ApplyResources(this, "$this");
            this.Controls.SetChildIndex(this._CommentTitle, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.label4, 0);
            this.Controls.SetChildIndex(this.udAddress, 0);
            this.Controls.SetChildIndex(this.udPriority, 0);
            this.Controls.SetChildIndex(this.udCycle, 0);
            this.Controls.SetChildIndex(this.cbPGNType, 0);
            this.Controls.SetChildIndex(this.label5, 0);
            this.Controls.SetChildIndex(this.udLength, 0);
            this.Controls.SetChildIndex(this._CommentTxt, 0);
            this.Controls.SetChildIndex(this.chSortbyPGNType, 0);
            this.Controls.SetChildIndex(this._ScopeList, 0);
            this.Controls.SetChildIndex(this._ScopeNameTitle, 0);
            this.Controls.SetChildIndex(this._TagNameTitle, 0);
            this.Controls.SetChildIndex(this._DataTypeTitle, 0);
            this.Controls.SetChildIndex(this._TagNameTxt, 0);
            this.Controls.SetChildIndex(this._DataTypeList, 0);
            this.Controls.SetChildIndex(this.chAddRXList, 0);
            this.Controls.SetChildIndex(this.chAddTXList, 0);
            this.Controls.SetChildIndex(this.chRMW, 0);
            this.Controls.SetChildIndex(this.chRR, 0);
            this.Controls.SetChildIndex(this.chErrRead, 0);
            ((System.ComponentModel.ISupportInitialize)(this.udAddress)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udPriority)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udCycle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udLength)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		#region [ NewPart ]
		//==========================================
		public SAEJ1939_EditTagControl() : base()
		{
			InitializeComponent();
			// Only the scope controls are hidden; GetTagInfo still reads _ScopeList.Text when the
			// tag file supports scopes.
			_ScopeList.Visible = false;
			_ScopeNameTitle.Visible = false;
			
			this._PGNTagComboList = new Hashtable();
			this._PGNTypeComboList = new Hashtable();
		}
		#endregion

		#region Public
		//==========================================
		public override void Initialize(TagFile tagFile, TagInfo tagInfo, IDriverAPIs DrvAPIs, bool EditMode)
		{
			base.Initialize(tagFile, tagInfo, DrvAPIs, EditMode);

			// Throws InvalidCastException if the tag file is any other type.
			SAEJ1939TagFile = (SAEJ1939_TagFile)tagFile;
			// The loaded flag is set only after a successful load, so a failed load is retried on
			// the next Initialize.
			if (!SAEJ1939TagFile._PGNDATFileLoaded)
			{
				bool ret = SAEJ1939TagFile.LoadPGNDATFile();
				if (!ret)
				{
					string str = SAEJ1939_TAG_Def.GetString("MSG_ERROR_ILLEGAL_DAT_FILE");
                    MessageBox.Show(FindForm(), str, "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
					// Returning here leaves the PGN combo empty, so AddTag later returns 10
					// because nothing is selected.
					return;
				}
				SAEJ1939TagFile._PGNDATFileLoaded = true;
			}
			// In edit mode the existing tag is passed so its entry can be preselected; otherwise
			// the combo shows placeholder text that is not a list item.
			UpdatePGNTypeCombo(SAEJ1939TagFile._SortPGNTypesByName, EditMode ? tagInfo : null);	
			
			// A SelectedIndex of -1 means nothing matched, so a leftover data type name is
			// cleared.
			if (cbPGNType.SelectedIndex < 0)
				_DataTypeList.Text = "";
		}
		//==========================================
		protected override bool SetAdditionalInfo(TagInfo Info)
		{
			// The comment flag is set even when the comment is empty. This override returns true
			// in every case, so GetTagInfo never returns null through it.
			Info.Comment = _CommentTxt.Text;										
			Info.SetCommentFlag();
			SAEJ1939_TAG_Def.SetPriority(Info, (UInt32)udPriority.Value);
			SAEJ1939_TAG_Def.SetCycle(Info, (UInt32)udCycle.Value);
			SAEJ1939_TAG_Def.SetAddress(Info, (UInt32)udAddress.Value);
			SAEJ1939_TAG_Def.SetPGNLength(Info, (UInt16)udLength.Value);
            SAEJ1939_TAG_Def.SetRXList(Info, chAddRXList.Checked);
            SAEJ1939_TAG_Def.SetTXList(Info, chAddTXList.Checked);
            SAEJ1939_TAG_Def.SetRMWFlag(Info, chRMW.Checked);
            SAEJ1939_TAG_Def.SetRRFlag(Info, chRR.Checked);
            SAEJ1939_TAG_Def.SetCheckRCycleRateFlag(Info, chErrRead.Checked);

			return true;
		}
		//==========================================
		protected override void UpdateAdditionalInfo()
		{
			// Fields are filled only when editing an existing tag. A NumericUpDown throws
			// ArgumentOutOfRangeException outside its range (priority 0..7, address 0..255, cycle
			// 0..65535, length 1..1785).
			if (_OldTagInfo == null || _EditMode == false)
				return;			

			this._CommentTxt.Text = _OldTagInfo.Comment;			
			// Setting the cycle raises udCycle_ValueChanged, and setting the address below raises
			// UpdateTagName, which rewrites the tag name's prefix.
			udCycle.Value = (decimal)SAEJ1939_TAG_Def.GetCycle(_OldTagInfo);
			udPriority.Value = (decimal)SAEJ1939_TAG_Def.GetPriority(_OldTagInfo);
			udAddress.Value = (decimal)SAEJ1939_TAG_Def.GetAddress(_OldTagInfo);
			decimal length = (decimal)SAEJ1939_TAG_Def.GetPGNLength(_OldTagInfo);
			// A stored length of 0 means none was saved, so it falls back to 8 bytes; 0 would also
			// be below the control's minimum of 1.
			udLength.Value = length > 0 ? length : 8;
            // Changing these checkboxes raises their handlers, which recompute which dependent
            // options are enabled.
            chAddRXList.Checked = SAEJ1939_TAG_Def.GetRXList(_OldTagInfo);
            chAddTXList.Checked = SAEJ1939_TAG_Def.GetTXList(_OldTagInfo);
            chRMW.Checked = SAEJ1939_TAG_Def.GetRMWFlag(_OldTagInfo);
            chRR.Checked = SAEJ1939_TAG_Def.GetRRFlag(_OldTagInfo);
            chErrRead.Checked = SAEJ1939_TAG_Def.GetCheckRCycleRateFlag(_OldTagInfo);
		}
		//==========================================
		public override TagInfo GetTagInfo()
		{
			TagInfo Info = _TagFile.NewTagInfoHelper();
			
			// Refreshes the name's address prefix first, so Info.Name matches the current address
			// field.
			UpdateTagName();
			Info.Name = _TagNameTxt.Text;
			Info.TypeName = _DataTypeList.Text;
			Info.Type = _TagFile.GetDataTypeNo(Info.TypeName);

			if (_TagFile.IsSuportScopeInfo)
			{
				ScopeInfo scope = _TagFile.GetScopeInfo(_ScopeList.Text);
				if (scope != null && scope.Name.Length != 0)
				{
					Info.ScopeIndex = (UInt16)_TagFile.GetScopeIndex(scope.Name);
					Info.ScopeName = scope.Name;
				}
			}

			if (!SetAdditionalInfo(Info))
				return null;

			// Covers a comment that SetAdditionalInfo set without also setting the flag.
			if (!Info.GetCommentFlag() && Info.Comment.Length != 0)
				Info.SetCommentFlag();

			SetFlags(Info);
			return Info;
		}
		//==========================================
		protected override UInt32 AddTag(TagInfo tagInfo, Object addressInfo)
		{			
			bool NewStructInfo = false;
			// Returns 10 with no message when no PGN entry is chosen.
			if (cbPGNType.SelectedIndex < 0)
				return 10;

			// At least one of the RX or TX lists must be chosen; otherwise a message is shown and
			// UInt32.MaxValue is returned.
			if (!chAddRXList.Checked && !chAddTXList.Checked)
			{
                string str = SAEJ1939_TAG_Def.GetString("MSG_ERROR_RX_TX_LIST");
                MessageBox.Show(FindForm(), str, "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return UInt32.MaxValue;
			}

			UInt32 result = 0;
			
			TagInfo PGNInfo = (TagInfo)_PGNTagComboList[cbPGNType.SelectedItem.ToString()] ;						
			TagDataType PGNType = (TagDataType)_PGNTypeComboList[cbPGNType.SelectedItem.ToString()];
			// The struct is rebuilt when its type is unregistered or its registered byte array
			// differs from the length field. PGNTypeArrayLength returns 0 for an unregistered
			// type, which also forces a rebuild.
			if (this._TagFile.GetDataTypeNo(PGNType.Name) == 0 || 
				PGNTypeArrayLength(PGNType) != (int)udLength.Value)
			{		
				// Mutates the shared type object held in _PGNTypeComboList. With a length of 8,
				// the first member's type becomes "BYTE[0..7]".
				TagInfo info = (TagInfo)PGNType.MemberList[0];
				info.TypeName = "BYTE[0.." + ((int)udLength.Value - 1).ToString() + "]";
				// Registers the byte-array type only once; a later AddTag with the same length
				// reuses it.
				if (_TagFile.GetDataTypeNo(info.TypeName) == 0)
				{
					TagDataType subType = null;
					subType = _TagFile.NewTagDataTypeHelper();
					subType.Name = info.TypeName;
					subType.Type = (UInt32)TagDataType.TypeID.ARRAY;
					
					ArrayInfo arrayType = subType.CreateSubInfo(TagDataType.TypeID.ARRAY) as ArrayInfo;
					arrayType.BaseType = _TagFile.GetDataTypeNo("BYTE");
					arrayType.BaseTypeName = _TagFile.GetDataTypeName(arrayType.BaseType);
					
					ArrayInfo.DimensionInfo dim = new ArrayInfo.DimensionInfo();
					dim.LowerBound = 0;
					dim.UpperBound = (int)udLength.Value - 1;
					arrayType.DimensionList.Add(dim);
					subType.SubInfo = arrayType;
					_TagFile.AddTagDataType(subType, _TagFile.GetAddressInfoList(subType), true);
				}
				info.Type = _TagFile.GetDataTypeNo(info.TypeName);
				info.Comment = PGNInfo.Comment;
				info.SetCommentFlag();
				foreach (TagInfo member in PGNType.MemberList)
				{
					if (member.Type == (UInt32)TagDataType.TypeID.STRING)	//is SPN
					{ 
						// Member types of STRING are treated as SPNs. Their bit length becomes
						// whole bytes by integer division: 16 bits gives STRING(2), and 12 bits
						// gives STRING(1).
						UInt16 SPNLength = (UInt16)(SAEJ1939_TAG_Def.GetSPNLength(member) / 8);
						member.TypeName = "STRING(" + SPNLength.ToString() + ")";
						if (_TagFile.GetDataTypeNo(member.TypeName) == 0)
						{						
							TagDataType subType = _TagFile.NewTagDataTypeHelper();
							subType.Type = (UInt32)TagDataType.TypeID.STRING;	//STRING(SPN Length)							
							subType.Name = member.TypeName ;
							// DataSize is stored in bits, so STRING(2) gets 16.
							subType.DataSize = (UInt32)(SPNLength * 8);		//byte=>8bit
							_TagFile.AddTagDataType(subType, _TagFile.GetAddressInfoList(subType), true);
						}
						member.Type = _TagFile.GetDataTypeNo(member.TypeName);
					}
				}

				// A nonzero result from registering the struct aborts the add before any tag is
				// created.
				result = _TagFile.AddTagDataType(PGNType, _TagFile.GetAddressInfoList(PGNType), true);	
				if (result != 0)
					return result;
				
				// Points the new tag at the registered struct's type number in place of the number
				// read from the data type text.
				tagInfo.Type = _TagFile.GetDataTypeNo(PGNType.Name);	//Replace Struct Type

				NewStructInfo = true;				
			}
			if (result != 0)
				return result;
				
			// If the base add fails, only a struct registered during this call is removed by the
			// tag's type name; array and string subtypes stay registered.
			UInt32 Ret = base.AddTag(tagInfo, addressInfo);
			if (Ret != 0)	//fail
			{
				if (NewStructInfo)
					_TagFile.RemoveDataType(tagInfo.TypeName);
			}
			return Ret;
		}
		//==========================================
		private int PGNTypeArrayLength(TagDataType PGNType)
		{
			// Reads the registered type's first member, resolves its array type and returns the
			// first dimension's upper bound plus one; "BYTE[0..7]" gives 8. Any missing piece or
			// failed cast ends in the catch and yields 0.
			try
			{
				TagDataType type = _TagFile.GetDataType(PGNType.Name);
				TagInfo info = (TagInfo)type.MemberList[0];
				TagDataType arrType = _TagFile.GetDataType(info.TypeName);
				ArrayInfo array = (ArrayInfo)arrType.SubInfo;
				ArrayInfo.DimensionInfo dinfo = (ArrayInfo.DimensionInfo)(array.DimensionList[0]);
				return (dinfo.UpperBound + 1);
			}
			catch{ return 0;}
		}
		//==========================================
		private void UpdatePGNTypeCombo(bool bSortbyPGNType, TagInfo SelectedPGNInfo)
		{				
			// The hashtables are not cleared, so keys from earlier fills stay and are overwritten
			// when the same text recurs.
			cbPGNType.Items.Clear();
			
			cbPGNType.Sorted = bSortbyPGNType;
			string toSelectItem = "Please select PGN from list";
			ArrayList PGNNames = new ArrayList();
			
			foreach (TagDataType PGNType in _TagFile.DataTypes)
			{				
				// Every struct type except "INTERNAL_REG" becomes an entry.
				if (PGNType.Type == (UInt32)TagDataType.TypeID.STRUCT && 
							PGNType.Name != "INTERNAL_REG")
				{
					// The PGN is taken from Info's bits above 14, and priority from bits 1..3
					// below. For Info = 0x1FC007, PGN = 127 and priority = (0x1FC007 >> 1) & 7 =
					// 3.
					UInt32 PGN = PGNType.Info >> 14;
					string comment = "";
					if (PGNType.MemberList.Count > 0)
					{
						TagInfo info = (TagInfo)(PGNType.MemberList[0]);
						comment = info.Comment;
					}
					
					// PGN is padded to 9 characters and the name to 16, so columns line up, for
					// example "127       | ABC              | text". The order is swapped when
					// sorting by type.
					string s = bSortbyPGNType == false ?	PGN.ToString().PadRight(9)+" | "+PGNType.Name.PadRight(16) :
															PGNType.Name.PadRight(16)+" | "+PGN.ToString().PadRight(9);
					s += " | " + comment;
					cbPGNType.Items.Add(s);

					TagInfo tag = _TagFile.NewTagInfoHelper();
					tag.Name = PGN.ToString();
					tag.TypeName = PGNType.Name;
					tag.Comment = comment;
					tag.SetCommentFlag();					
					SAEJ1939_TAG_Def.SetPriority(tag, (PGNType.Info >> 1) & 0x7);
					SAEJ1939_TAG_Def.SetPGNLength(tag, (UInt16)PGNTypeArrayLength(PGNType));

					_PGNTagComboList[s] = tag ;
					_PGNTypeComboList[s] = PGNType ;
					PGNNames.Add(PGNType.Name);	//Save ComboItem Name

					// Preselects an entry only when the edited tag's type matches and its name
					// equals "<current address>_<PGN>".
					if (SelectedPGNInfo != null &&
						SelectedPGNInfo.TypeName == tag.TypeName)
					{ // select item
						string szAddressPGN = udAddress.Value.ToString() + "_" + tag.Name;
						if (SelectedPGNInfo.Name == szAddressPGN)											
							toSelectItem = s;						
					}
				}
			}
			
			// _PGNTagList and _PGNTypeList are read by the same index, so they must stay the same
			// length and order.
			for (int j = 0; j < SAEJ1939TagFile._PGNTagList.Count; j++)
			{
				TagInfo tag = (TagInfo)SAEJ1939TagFile._PGNTagList[j];
				TagDataType PGNType = (TagDataType)SAEJ1939TagFile._PGNTypeList[j];
					
				string s = bSortbyPGNType == false ?	tag.Name.PadRight(9)+" | "+tag.TypeName.PadRight(16) :
															tag.TypeName.PadRight(16)+" | "+tag.Name.PadRight(9);
				s += " | " + tag.Comment;
				
				//Structかつ同じTypeであるものは無視
				if (PGNNames.Contains(PGNType.Name) && _PGNTagComboList.Contains(s))
				{
					TagInfo combotag = (TagInfo)_PGNTagComboList[s] ;
					//Add Tag PGN Cycle
					SAEJ1939_TAG_Def.SetCycle(combotag, SAEJ1939_TAG_Def.GetCycle(tag));
					_PGNTagComboList[s] = combotag;
				}
				else
				{ // add
					cbPGNType.Items.Add(s);
					_PGNTagComboList[s] = tag;
					_PGNTypeComboList[s] = PGNType;
					
					if (SelectedPGNInfo != null &&
						SelectedPGNInfo.TypeName == tag.TypeName)
					{ // select item
						string szAddressPGN = udAddress.Value.ToString() + "_" + tag.Name;
						if (SelectedPGNInfo.Name == szAddressPGN)											
							toSelectItem = s;						
					}
				}
			}
			// The handler is detached during preselection, so setting Text does not copy template
			// values over the fields loaded from the edited tag.
			if (SelectedPGNInfo != null)
				cbPGNType.SelectedIndexChanged -= new EventHandler(cbPGNType_SelectedIndexChanged);

			cbPGNType.Text = toSelectItem;

			if (SelectedPGNInfo != null)
				cbPGNType.SelectedIndexChanged += new EventHandler(cbPGNType_SelectedIndexChanged);
			
			// Changes only the checkbox; its handler compares with _SortPGNTypesByName, finds them
			// equal and does not refill again.
			chSortbyPGNType.Checked = bSortbyPGNType;
		}		
		//==========================================			
		private void cbPGNType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Address 12 with template name "127" produces the tag name "12_127". A stored length
			// of 0 falls back to 8, and setting the cycle re-evaluates chErrRead.
			TagInfo info = (TagInfo)_PGNTagComboList[cbPGNType.SelectedItem.ToString()];
			
			_DataTypeList.Text = info.TypeName;
			_TagNameTxt.Text = udAddress.Value.ToString() + "_"+ info.Name;
			_CommentTxt.Text = info.Comment;
			decimal len = (decimal)SAEJ1939_TAG_Def.GetPGNLength(info);
			udLength.Value  = len > 0 ? len : 8;
			udPriority.Value = (decimal)SAEJ1939_TAG_Def.GetPriority(info);
			udCycle.Value = (decimal)SAEJ1939_TAG_Def.GetCycle(info);
		}
		//==========================================
		private void chSortbyPGNType_CheckStateChanged(object sender, System.EventArgs e)
		{
			// Carries the current template into the refill so the list can try to reselect it.
			TagInfo selectTagInfo = null;
			if (cbPGNType.SelectedIndex != -1)
			{
				if (_PGNTagComboList.ContainsKey(cbPGNType.SelectedItem.ToString()))
					selectTagInfo = (TagInfo)_PGNTagComboList[cbPGNType.SelectedItem.ToString()];
			}
			// The preference is stored on the tag file, so the next Initialize uses the same
			// order.
			if (SAEJ1939TagFile._SortPGNTypesByName != chSortbyPGNType.Checked)
			{
				SAEJ1939TagFile._SortPGNTypesByName = chSortbyPGNType.Checked;
				UpdatePGNTypeCombo(chSortbyPGNType.Checked, selectTagInfo);
			}
		}
		//==========================================
		private void udAddress_ValueChanged(object sender, System.EventArgs e)
		{
			UpdateTagName();
		}
		//==========================================
		private void UpdateTagName()
		{
			//TagName Check			
			udAddress.ValueChanged -= new System.EventHandler(udAddress_ValueChanged);
			// Replaces everything before the first '_' with the address: "12_127" at address 5
			// becomes "5_127". Names without '_' are left unchanged.
			int index = _TagNameTxt.Text.IndexOf('_');
			if (index >= 0)
				_TagNameTxt.Text = udAddress.Value.ToString() + _TagNameTxt.Text.Substring(index);
			udAddress.ValueChanged += new System.EventHandler(udAddress_ValueChanged);
		}

        private void chAddRXList_CheckedChanged(object sender, EventArgs e)
        {
            // Read-request is available only with the RX list. Both other rules depend on RX, so
            // they are rerun.
            if (chAddRXList.Checked)
                chRR.Enabled = true;
            else
                chRR.Enabled = false;

            chAddTXList_CheckedChanged(sender, e);

            chRR_CheckStateChanged(sender, e);
        }

        private void chAddTXList_CheckedChanged(object sender, EventArgs e)
        {
            // Read-modify-write needs both the RX and TX lists.
            if (chAddRXList.Checked && chAddTXList.Checked)
                chRMW.Enabled = true;
            else
                chRMW.Enabled = false;
        }

        private void chRR_CheckStateChanged(object sender, EventArgs e)
        {
            // Enabled is changed but Checked is not, so a disabled option's checked state is still
            // saved by SetAdditionalInfo. The option needs read-request off, a nonzero cycle and
            // the RX list.
            if (chRR.Checked || udCycle.Value == 0 || !chAddRXList.Checked)
                chErrRead.Enabled = false;
            else
                chErrRead.Enabled = true;
        }

        private void udCycle_ValueChanged(object sender, EventArgs e)
        {
            chRR_CheckStateChanged(sender, e);
        }

        /// <summary>
        /// Re-evaluates on key release so that typed cycle digits update the rule as well as
        /// spinner changes.
        /// </summary>
        private void udCycle_KeyUp(object sender, KeyEventArgs e)
        {
            chRR_CheckStateChanged(sender, e);
        }

		#endregion
	}
}
