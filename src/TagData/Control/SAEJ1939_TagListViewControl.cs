using System.Windows.Forms;
using BradeVel.BaseClasses.EditDriver.TagData;
using BradeVel.BaseClasses.EditDriver.TagData.Control;
using BradeVel.BaseClasses.EditDriver.TagData.Control.VirtualMode;
using BradeVel.BaseClasses.EditDriver.TagData.Control.DataTypes;

namespace BradeVel.Drivers.SAEJ1939.TagData.Control
{
    public class SAEJ1939_TagListViewControl : BradeVel.BaseClasses.EditDriver.TagData.Control.VirtualMode.TagListViewControl
    {
        private ColumnHeader _CommentCHeaderInTag;


        private ColumnHeader _LengthCHeader;
        private ColumnHeader _AddressCHeader;
        private ColumnHeader _PriorityCHeader;
        private ColumnHeader _CycleRate;
        private ColumnHeader _RXList;
        private ColumnHeader _TXList;
        private ColumnHeader _DataTypeDescriptionCHeaderInDT;

        private ColumnHeader _DataTypePGN;
        private System.ComponentModel.Container components;
        /// <summary>
        /// Initializes DataType page.
        /// </summary>
        /// <remarks></remarks>
        public SAEJ1939_TagListViewControl()
            : base()
        {
            this.InitializeComponent();
            this._DataTypeCHeaderInDT.DisplayIndex = 2;
            this._DataTypePGN.DisplayIndex = 1;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SAEJ1939_TagListViewControl));
            this._CommentCHeaderInTag = new System.Windows.Forms.ColumnHeader();



            this._LengthCHeader = new System.Windows.Forms.ColumnHeader();
            this._AddressCHeader = new System.Windows.Forms.ColumnHeader();
            this._PriorityCHeader = new System.Windows.Forms.ColumnHeader();
            this._CycleRate = new System.Windows.Forms.ColumnHeader();
            this._RXList = new System.Windows.Forms.ColumnHeader();
            this._TXList = new System.Windows.Forms.ColumnHeader();
            this._DataTypeDescriptionCHeaderInDT = new System.Windows.Forms.ColumnHeader();

            this._DataTypePGN = new System.Windows.Forms.ColumnHeader();
            this._TagListViewTab.SuspendLayout();
            this._TagPage.SuspendLayout();
            this._DataTypePage.SuspendLayout();
            this._ScopePage.SuspendLayout();
            this.SuspendLayout();
            resources.ApplyResources(this._TagListViewTab, "_TagListViewTab");
            resources.ApplyResources(this._TagPage, "_TagPage");
            this._TagPage.UseVisualStyleBackColor = true;
            resources.ApplyResources(this._DataTypePage, "_DataTypePage");
            this._DataTypePage.UseVisualStyleBackColor = true;
            this._ScopePage.UseVisualStyleBackColor = true;
            this._DataTypeView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																																										this._DataTypePGN,
																																											this._DataTypeDescriptionCHeaderInDT});
            this._TagView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																																							this._CommentCHeaderInTag,
																																							this._LengthCHeader,
																																							this._AddressCHeader,
																																							this._PriorityCHeader,
																																							this._CycleRate,
																																							this._RXList,
																																							this._TXList});
            this._TagView.SelectedIndexChanged += new System.EventHandler(this._TagView_SelectedIndexChanged_1);
            resources.ApplyResources(this._DataTypeNameCHeaderInDT, "_DataTypeNameCHeaderInDT");
            resources.ApplyResources(this._DataTypeCHeaderInDT, "_DataTypeCHeaderInDT");
            resources.ApplyResources(this._TagCHeaderInTag, "_TagCHeaderInTag");
            resources.ApplyResources(this._DataTypeCHeaderInTag, "_DataTypeCHeaderInTag");
            resources.ApplyResources(this._CommentCHeaderInTag, "_CommentCHeaderInTag");
            resources.ApplyResources(this._LengthCHeader, "_LengthCHeader");
            resources.ApplyResources(this._AddressCHeader, "_AddressCHeader");
            resources.ApplyResources(this._PriorityCHeader, "_PriorityCHeader");
            resources.ApplyResources(this._CycleRate, "_CycleRate");
            resources.ApplyResources(this._RXList, "_RXList");
            resources.ApplyResources(this._TXList, "_TXList");
            resources.ApplyResources(this._DataTypeDescriptionCHeaderInDT, "_DataTypeDescriptionCHeaderInDT");
            resources.ApplyResources(this._DataTypePGN, "_DataTypePGN");
            this.Name = "SAEJ1939_TagListViewControl";
            this._TagListViewTab.ResumeLayout(false);
            this._TagPage.ResumeLayout(false);
            this._DataTypePage.ResumeLayout(false);
            this._ScopePage.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Initializes an instance of the derived class with the
        /// given pointers to external Interface Defines.
        /// </summary>
        /// <param name="DrvAPIs">a pointer to a structure of function
        /// pointers used to access shared resources maintained by Common
        /// Development Studio</param> <param name="model">model
        /// number</param> <example> 
        /// <code> SAEJ1939_TagListViewControl.Initialize(App.DriverBase, 0x100)</code>
        /// </example>
        /// <remarks></remarks>
        public override void Initialize(BradeVel.BaseClasses.EditDriver.IDriverAPIs DrvAPIs, ushort model)
        {
            base.Initialize(DrvAPIs, model);
        }

        /// <summary>
        /// Initializes an instance of the derived class with the
        /// given pointers to external Interface Defines.
        /// </summary>
        /// <param name="DrvAPIs">a pointer to a structure of function
        /// pointers used to access shared resources maintained by Common
        /// Development Studio</param> <param name="model">model
        /// number</param> <param name="isCheckedView">isCheckedView</param>
        /// <param name="isSelectFamilyItems">isSelectFamilyItems</param>
        /// <example> 
        /// <code>
        /// Manually Initialize 'SAEJ1939_TagListViewControl'
        /// that is used as custom variable registration dialog
        /// drvapis is IDriverAPIs
        /// model is  ushort
        /// bIsOperandConflictView is boolean
        /// bIsSelectFreeSegment is boolean
        /// tagListViewControl.Initialize(drvapis, model, bIsOperandConflictView, bIsSelectFreeSegment)
        /// </code>
        /// </example>
        /// <remarks></remarks>
        public override void Initialize(BradeVel.BaseClasses.EditDriver.IDriverAPIs DrvAPIs, ushort model,
		bool[] isCheckedView, bool[] isSelectFamilyItems)
        {
            base.Initialize(DrvAPIs, model, isCheckedView, isSelectFamilyItems);

            RemovePage(TAGLISTVIEW_PAGE_INFO.KIND.SCOPE);
            _TagListViewTab.SelectedTab = GetTabPage(TAGLISTVIEW_PAGE_INFO.KIND.TAG);   // SHOW TAG PAGE

        }

        /// <summary>
        /// create add colum 
        /// </summary>
        /// <param name="tagInfo"></param>
        /// <param name="addressInfo"></param>
        /// <returns>array of create colum</returns>
        protected override string[] TagInfoToAdditionalViewItem(TagInfo tagInfo, System.Object addressInfo)
        {
            uint fPgnLength = SAEJ1939_TAG_Def.GetPGNLength(tagInfo);
            uint fAddress = SAEJ1939_TAG_Def.GetAddress(tagInfo);
            uint fPriority = SAEJ1939_TAG_Def.GetPriority(tagInfo);
            uint fCycle = SAEJ1939_TAG_Def.GetCycle(tagInfo);
            string fRXList = SAEJ1939_TAG_Def.GetRXList(tagInfo) ? "O" : " ";
            string fTXList = SAEJ1939_TAG_Def.GetTXList(tagInfo) ? "O" : " ";
            return new[] {tagInfo.Comment, fPgnLength.ToString(), fAddress.ToString(),
			fPriority.ToString(), fCycle.ToString(), fRXList, fTXList};

        }
        /// <summary>
        /// convert struct into a viewItem
        /// </summary>
        /// <param name="Info"></param>
        /// <returns></returns>
        protected override string[] StructTypeToViewItem(TagDataType Info)
        {
            string fComment = "";
            uint resolution = 0;
            if (Info.MemberList.Count > 0)
            {
                TagInfo fieInfo = (TagInfo)Info.MemberList[0];
                resolution = (Info.Info >> 14) & 0x03ffff;
                fComment = fieInfo.Comment;
            }
            return new[] {Info.Name, Info.GetTypeName(),resolution.ToString() , fComment};

        }

        /// <summary>
        /// convert a structure member into a viewItem
        /// </summary>
        /// <param name="StructInfo"></param>
        /// <param name="Info"></param>
        /// <returns></returns>
        protected override string[] StructMemberToViewItem(TagDataType StructInfo, TagInfo Info)
        {
            return new[] {Info.Name, Info.TypeName,"", Info.Comment};
        }

        private void _TagView_SelectedIndexChanged_1(object sender, System.EventArgs e)
        {
        }
    }
}
