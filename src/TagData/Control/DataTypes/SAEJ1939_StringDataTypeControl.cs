using System;
using System.Windows.Forms;
using BradeVel.BaseClasses.EditDriver;
using BradeVel.BaseClasses.EditDriver.TagData;
using BradeVel.BaseClasses.EditDriver.TagData.Control.DataTypes;
using BradeVel.BaseClasses.EditDriver.TagData.Control;

using BradeVel.Drivers.SAEJ1939.TagData.Control;

namespace BradeVel.Drivers.SAEJ1939.TagData.Control.DataTypes
{
    /// <summary>
    /// Control for entering info for string data type
    /// </summary>
    public class SAEJ1939_StringDataTypeControl : StringDataTypeControl
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        ///  reference to control that contains this control
        /// </summary>
        private SAEJ1939_EditDataTypeControl _Parent;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent"> reference to control that contains this control</param>
        public SAEJ1939_StringDataTypeControl(SAEJ1939_EditDataTypeControl parent)
            : base(parent)
        {
            _MyTypeID = (uint)TagDataType.TypeID.STRING;
            InitializeComponent();
            _Length.Minimum = 1;
            _Length.Maximum = TagFile.NewTagDataTypeHelper().GetMaxDataSize4String() / 8;
            _Parent = parent;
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

        #region éVâÒÇ◊
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this._Length)).BeginInit();
            this.SuspendLayout();
            // 
            // SAEJ1939_StringDataTypeControl
            // 
            this.Name = "SAEJ1939_StringDataTypeControl";
            this._Length.ValueChanged += new System.EventHandler(this._Length_ValueChanged);
            ((System.ComponentModel.ISupportInitialize)(this._Length)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// ì¸óÕåüç∏
        /// controls value changes
        /// Update name of STRING datatype
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _Length_ValueChanged(object sender, System.EventArgs e)
        {
            // Update name of STRING datatype
            _Parent.SetDataTypeName("STRING(" + _Length.Value + ")");
        }

        /// <summary>
        /// Build a control for entering info for string data type
        /// </summary>
        /// <param name="parent"></param>
        public SAEJ1939_StringDataTypeControl(EditDataTypeControl parent) : this((SAEJ1939_EditDataTypeControl)parent)
        {
        }
        /// <summary>
        /// setting default value for string datatype
        /// </summary>
        protected override void SetDefaultDataTypeInfo()
        {
            _Length.Value = 255;

        }
    }
}
