/*
 * Shows and edits one tag's conversion settings, held in the ConversionInfo passed to the
 * constructor. LoadSettings fills the text boxes from either the float (…F) or integer (…B)
 * members, chosen by FloatType, and remembers each text as the last accepted value. The four text
 * boxes are checked when they lose focus: the range boxes are re-parsed and normalized, offset and
 * scaling go through UpdateConversionInfo, and a rejected entry is replaced by the remembered
 * text. The raw type combo writes into the ConversionInfo as soon as its selection changes, and OK
 * closes the form only when SaveSettings can parse every field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using BradeVel.BaseClasses.EditDriver.TagData;

namespace BradeVel.Drivers.SAEJ1939.TagData.Control.DataTypes
{
    /// <summary>
    /// Modal settings form; its text boxes hold the values as text and only SaveSettings parses
    /// them into the ConversionInfo.
    /// </summary>
    public class SAEJ1939_ConversionSettings : System.Windows.Forms.Form
    {
        private System.Windows.Forms.CheckBox cbConversion;
        private System.Windows.Forms.Label lbOffset;
        private System.Windows.Forms.Label lbScaling;
        private System.Windows.Forms.Label lbMinRange;
        private System.Windows.Forms.Label lbMaximum;
        private System.Windows.Forms.Label lbRawType;
        private System.Windows.Forms.Label lbScaledType;
        private System.Windows.Forms.TextBox tbScaling;
        private System.Windows.Forms.TextBox tbOffset;
        private System.Windows.Forms.TextBox tbMinimum;
        private System.Windows.Forms.TextBox tbMaximum;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.Button btOK;
        private System.Windows.Forms.ComboBox cbRawDataType;
        private System.Windows.Forms.ComboBox cbScaledType;
        private System.Windows.Forms.Label lbSPN;
        private System.Windows.Forms.Label lbDescription;
        public System.Windows.Forms.TextBox tbSPN;
        public System.Windows.Forms.TextBox tbDescription;

        /// <summary>
        /// Last accepted text of each numeric box; a leave handler puts it back when the new entry
        /// is rejected.
        /// </summary>
        private string _strOffset;
        private string _strScaling;
        private string _strRangeMin;
        private string _strRangeMax;

        public ConversionInfo _ConInfo;
        /// <summary>
        /// When false, the conversion checkbox is disabled and cbConversion_CheckedChanged keeps
        /// every value field disabled.
        /// </summary>
        private bool _CanEdit;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// InitializeComponent must run before LoadSettings, because the controls LoadSettings
        /// writes to are created there.
        /// </summary>
        public SAEJ1939_ConversionSettings(ConversionInfo ConInfo, bool CanEdit)
        {
            // Save the conversion info and edit ability
            _ConInfo = ConInfo;
            _CanEdit = CanEdit;

            // Initialize the component
            InitializeComponent();

            // Load the current settings
            LoadSettings();
        }

        /// <summary>
        /// FloatType picks which member set is shown; the save and validation code branch on it the
        /// same way, so the text format matches what will later be parsed.
        /// </summary>
        public virtual void LoadSettings()
        {
            // Set the ability to edit/create conversions
            cbConversion.Enabled = _CanEdit;

            // Apply the current conversion info
            if (_ConInfo.FloatType == true)
            {
                tbOffset.Text = _ConInfo.OffsetF.ToString();
                tbScaling.Text = _ConInfo.ScalingF.ToString();
                tbMinimum.Text = _ConInfo.RangeMinF.ToString();
                tbMaximum.Text = _ConInfo.RangeMaxF.ToString();
            }
            else
            {
                tbOffset.Text = _ConInfo.OffsetB.ToString();
                tbScaling.Text = _ConInfo.ScalingB.ToString();
                tbMinimum.Text = _ConInfo.RangeMinB.ToString();
                tbMaximum.Text = _ConInfo.RangeMaxB.ToString();
            }

            // Save the original values
            _strOffset = tbOffset.Text;
            // These are stored before the raw type combo is set below, because setting its index
            // raises SelectedIndexChanged, which runs UpdateConversionInfo and may need them to
            // restore the boxes.
            _strScaling = tbScaling.Text;
            _strRangeMin = tbMinimum.Text;
            _strRangeMax = tbMaximum.Text;

            // CheckedChanged fires only when Checked actually changes, so the field enabling is also
            // run here for a flag that leaves the checkbox unchanged.
            cbConversion.Checked = _ConInfo.Enabled;
            cbConversion_CheckedChanged(cbConversion, EventArgs.Empty);
            DataTypeToComboRawDataType();
            // The scaled type is stored as the plain combo index, so ConversionInfo.ScaledDataType
            // values must follow the order of the cbScaledType items.
            cbScaledType.SelectedIndex = _ConInfo.ScaledDataType;
        }

        /// <summary>
        /// Returns false on the first text that fails to parse, using the current culture. Members
        /// assigned before that failure keep their new values, while Enabled and the two data types
        /// are written only after all four parse.
        /// </summary>
        public virtual bool SaveSettings()
        {
            // Apply the conversion info
            try
            {
                if (_ConInfo.FloatType == true)
                {
                    _ConInfo.OffsetF = float.Parse(tbOffset.Text);
                    _ConInfo.ScalingF = float.Parse(tbScaling.Text);
                    _ConInfo.RangeMinF = float.Parse(tbMinimum.Text);
                    _ConInfo.RangeMaxF = float.Parse(tbMaximum.Text);
                }
                else
                {
                    _ConInfo.OffsetB = int.Parse(tbOffset.Text);
                    _ConInfo.ScalingB = int.Parse(tbScaling.Text);
                    _ConInfo.RangeMinB = int.Parse(tbMinimum.Text);
                    _ConInfo.RangeMaxB = int.Parse(tbMaximum.Text);
                }
            }
            catch
            {
                return false;
            }
            _ConInfo.Enabled = cbConversion.Checked;
            ComboRawDataTypeToDataType();
            _ConInfo.ScaledDataType = (ushort)cbScaledType.SelectedIndex;
            return true;
        }

        /// <summary>
        /// Passes scaling then offset text to the ConversionInfo. On true the scaled type combo is
        /// refreshed from ScaledDataType and both texts become the new accepted values; on false
        /// both boxes go back to the last accepted texts.
        /// </summary>
        public virtual bool UpdateConversionInfo()
        {
            // Update the Conversion Info using the new values

            // If false, just restore the old values     
            if (_ConInfo.UpdateScaledDataType(tbScaling.Text, tbOffset.Text) == true)
            {
                cbScaledType.SelectedIndex = _ConInfo.ScaledDataType;
                _strOffset = tbOffset.Text;
                _strScaling = tbScaling.Text;
                return true;
            }
            else
            {
                tbOffset.Text = _strOffset;
                tbScaling.Text = _strScaling;
                return false;
            }
        }



        /// <summary>
        /// Standard form disposal; components holds any designer-created components that need
        /// releasing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SAEJ1939_ConversionSettings));
            this.cbConversion = new System.Windows.Forms.CheckBox();
            this.lbOffset = new System.Windows.Forms.Label();
            this.lbScaling = new System.Windows.Forms.Label();
            this.lbMinRange = new System.Windows.Forms.Label();
            this.lbMaximum = new System.Windows.Forms.Label();
            this.lbRawType = new System.Windows.Forms.Label();
            this.lbScaledType = new System.Windows.Forms.Label();
            this.tbScaling = new System.Windows.Forms.TextBox();
            this.tbOffset = new System.Windows.Forms.TextBox();
            this.tbMinimum = new System.Windows.Forms.TextBox();
            this.tbMaximum = new System.Windows.Forms.TextBox();
            this.btCancel = new System.Windows.Forms.Button();
            this.btOK = new System.Windows.Forms.Button();
            this.cbRawDataType = new System.Windows.Forms.ComboBox();
            this.cbScaledType = new System.Windows.Forms.ComboBox();
            this.lbSPN = new System.Windows.Forms.Label();
            this.lbDescription = new System.Windows.Forms.Label();
            this.tbSPN = new System.Windows.Forms.TextBox();
            this.tbDescription = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // cbConversion
            // 
            resources.ApplyResources(this.cbConversion, "cbConversion");
            this.cbConversion.Name = "cbConversion";
            this.cbConversion.UseVisualStyleBackColor = true;
            this.cbConversion.CheckedChanged += new System.EventHandler(this.cbConversion_CheckedChanged);
            // 
            // lbOffset
            // 
            resources.ApplyResources(this.lbOffset, "lbOffset");
            this.lbOffset.Name = "lbOffset";
            // 
            // lbScaling
            // 
            resources.ApplyResources(this.lbScaling, "lbScaling");
            this.lbScaling.Name = "lbScaling";
            // 
            // lbMinRange
            // 
            resources.ApplyResources(this.lbMinRange, "lbMinRange");
            this.lbMinRange.Name = "lbMinRange";
            // 
            // lbMaximum
            // 
            resources.ApplyResources(this.lbMaximum, "lbMaximum");
            this.lbMaximum.Name = "lbMaximum";
            // 
            // lbRawType
            // 
            resources.ApplyResources(this.lbRawType, "lbRawType");
            this.lbRawType.Name = "lbRawType";
            // 
            // lbScaledType
            // 
            resources.ApplyResources(this.lbScaledType, "lbScaledType");
            this.lbScaledType.Name = "lbScaledType";
            // 
            // tbScaling
            // 
            resources.ApplyResources(this.tbScaling, "tbScaling");
            this.tbScaling.Name = "tbScaling";
            this.tbScaling.Leave += new System.EventHandler(this.tbScaling_TextChanged);
            // 
            // tbOffset
            // 
            resources.ApplyResources(this.tbOffset, "tbOffset");
            this.tbOffset.Name = "tbOffset";
            this.tbOffset.Leave += new System.EventHandler(this.tbOffset_TextChanged);
            // 
            // tbMinimum
            // 
            resources.ApplyResources(this.tbMinimum, "tbMinimum");
            this.tbMinimum.Name = "tbMinimum";
            this.tbMinimum.Leave += new System.EventHandler(this.tbMinimum_TextChanged);
            // 
            // tbMaximum
            // 
            resources.ApplyResources(this.tbMaximum, "tbMaximum");
            this.tbMaximum.Name = "tbMaximum";
            this.tbMaximum.Leave += new System.EventHandler(this.tbMaximum_TextChanged);
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.Name = "btCancel";
            // 
            // btOK
            // 
            this.btOK.DialogResult = System.Windows.Forms.DialogResult.None;
            resources.ApplyResources(this.btOK, "btOK");
            this.btOK.Name = "btOK";
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // cbRawDataType
            // 
            resources.ApplyResources(this.cbRawDataType, "cbRawDataType");
            this.cbRawDataType.FormattingEnabled = true;
            this.cbRawDataType.Items.AddRange(new object[] {
            resources.GetString("cbRawDataType.Items"),
            resources.GetString("cbRawDataType.Items1"),
            resources.GetString("cbRawDataType.Items2"),
            resources.GetString("cbRawDataType.Items3"),
            resources.GetString("cbRawDataType.Items4"),
            resources.GetString("cbRawDataType.Items5"),
            resources.GetString("cbRawDataType.Items6"),
            resources.GetString("cbRawDataType.Items7"),
            resources.GetString("cbRawDataType.Items8"),
            resources.GetString("cbRawDataType.Items9")});
            this.cbRawDataType.Name = "cbRawDataType";
            this.cbRawDataType.SelectedIndexChanged += new System.EventHandler(this.cbRawDataType_SelectedIndexChanged);
            // 
            // cbScaledType
            // 
            resources.ApplyResources(this.cbScaledType, "cbScaledType");
            this.cbScaledType.FormattingEnabled = true;
            this.cbScaledType.Items.AddRange(new object[] {
            resources.GetString("cbScaledType.Items"),
            resources.GetString("cbScaledType.Items1"),
            resources.GetString("cbScaledType.Items2"),
            resources.GetString("cbScaledType.Items3"),
            resources.GetString("cbScaledType.Items4"),
            resources.GetString("cbScaledType.Items5"),
            resources.GetString("cbScaledType.Items6"),
            resources.GetString("cbScaledType.Items7"),
            resources.GetString("cbScaledType.Items8"),
            resources.GetString("cbScaledType.Items9"),
            resources.GetString("cbScaledType.Items10"),
            resources.GetString("cbScaledType.Items11"),
            resources.GetString("cbScaledType.Items12"),
            resources.GetString("cbScaledType.Items13"),
            resources.GetString("cbScaledType.Items14"),
            resources.GetString("cbScaledType.Items15")});
            this.cbScaledType.Name = "cbScaledType";
            // 
            // lbSPN
            // 
            resources.ApplyResources(this.lbSPN, "lbSPN");
            this.lbSPN.Name = "lbSPN";
            // 
            // lbDescription
            // 
            resources.ApplyResources(this.lbDescription, "lbDescription");
            this.lbDescription.Name = "lbDescription";
            // 
            // tbSPN
            // 
            resources.ApplyResources(this.tbSPN, "tbSPN");
            this.tbSPN.Name = "tbSPN";
            // 
            // tbDescription
            // 
            resources.ApplyResources(this.tbDescription, "tbDescription");
            this.tbDescription.Name = "tbDescription";
            // 
            // SAEJ1939_ConversionSettings
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.tbDescription);
            this.Controls.Add(this.tbSPN);
            this.Controls.Add(this.lbDescription);
            this.Controls.Add(this.lbSPN);
            this.Controls.Add(this.cbScaledType);
            this.Controls.Add(this.cbRawDataType);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.tbMaximum);
            this.Controls.Add(this.tbMinimum);
            this.Controls.Add(this.tbOffset);
            this.Controls.Add(this.tbScaling);
            this.Controls.Add(this.lbScaledType);
            this.Controls.Add(this.lbRawType);
            this.Controls.Add(this.lbMaximum);
            this.Controls.Add(this.lbMinRange);
            this.Controls.Add(this.lbScaling);
            this.Controls.Add(this.lbOffset);
            this.Controls.Add(this.cbConversion);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SAEJ1939_ConversionSettings";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Only enables or disables the value fields; it does not change any ConversionInfo member.
        /// The scaled type combo is never touched here.
        /// </summary>
        private void cbConversion_CheckedChanged(object sender, EventArgs e)
        {
            // Enable/disable the fields if checked or unchecked
            if (cbConversion.Checked && _CanEdit)
            {
                this.tbOffset.Enabled = true;
                this.tbScaling.Enabled = true;
                this.tbMinimum.Enabled = true;
                this.tbMaximum.Enabled = true;
                this.cbRawDataType.Enabled = true;
            }
            else
            {
                this.tbOffset.Enabled = false;
                this.tbScaling.Enabled = false;
                this.tbMinimum.Enabled = false;
                this.tbMaximum.Enabled = false;
                this.cbRawDataType.Enabled = false;
            }
        }

        /// <summary>
        /// The form stays open when a field fails to parse, so the user can correct it.
        /// </summary>
        private void btOK_Click(object sender, EventArgs e)
        {
            if (SaveSettings())
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        /// <summary>
        /// Wired to Leave, not TextChanged, so this runs once when the box loses focus rather than
        /// on every keystroke.
        /// </summary>
        private void tbOffset_TextChanged(object sender, EventArgs e)
        {
            UpdateConversionInfo();
        }

        private void tbScaling_TextChanged(object sender, EventArgs e)
        {
            UpdateConversionInfo();
        }

        /// <summary>
        /// Also runs on Leave. A valid entry is written back in normalized form, for example "007"
        /// becomes "7" in integer mode, and "1.50" becomes "1.5" in float mode with a culture that
        /// uses a point. An invalid entry such as "abc" restores the last accepted text.
        /// </summary>
        private void tbMinimum_TextChanged(object sender, EventArgs e)
        {
            if (_ConInfo.FloatType == true)
            {
                float nval;
                if (float.TryParse(tbMinimum.Text, out nval) == true)
                {
                    tbMinimum.Text = nval.ToString();
                    _strRangeMin = tbMinimum.Text;
                }
                else
                    tbMinimum.Text = _strRangeMin;
            }
            else
            {
                int nval;
                if (int.TryParse(tbMinimum.Text, out nval) == true)
                {
                    tbMinimum.Text = nval.ToString();
                    _strRangeMin = tbMinimum.Text;
                }
                else
                    tbMinimum.Text = _strRangeMin;
            }
        }

        /// <summary>
        /// Same check as the minimum box. Minimum and maximum are not compared with each other here
        /// or in SaveSettings.
        /// </summary>
        private void tbMaximum_TextChanged(object sender, EventArgs e)
        {
            if (_ConInfo.FloatType == true)
            {
                float nval;
                if (float.TryParse(tbMaximum.Text, out nval) == true)
                {
                    tbMaximum.Text = nval.ToString();
                    _strRangeMax = tbMaximum.Text;
                }
                else
                    tbMaximum.Text = _strRangeMax;
            }
            else
            {
                int nval;
                if (int.TryParse(tbMaximum.Text, out nval) == true)
                {
                    tbMaximum.Text = nval.ToString();
                    _strRangeMax = tbMaximum.Text;
                }
                else
                    tbMaximum.Text = _strRangeMax;
            }
        }

        /// <summary>
        /// Writes the new raw type into the ConversionInfo at once, not only on OK, then re-checks
        /// offset and scaling against it.
        /// </summary>
        private void  cbRawDataType_SelectedIndexChanged(object sender, EventArgs e)
        {  
            ComboRawDataTypeToDataType();
            UpdateConversionInfo();
        }

        /// <summary>
        /// Maps a combo position to a type ID. It must stay the exact mirror of
        /// DataTypeToComboRawDataType and of the item order in cbRawDataType. No selection (index
        /// -1) falls to the default and yields BOOLEAN.
        /// </summary>
        public void ComboRawDataTypeToDataType()
        {
            switch (cbRawDataType.SelectedIndex)
            {
                case 0: this._ConInfo.RawDataType = (ushort)TagDataType.TypeID.BOOLEAN;
                    break;
                case 1: this._ConInfo.RawDataType = (ushort)TagDataType.TypeID.INT8;
                    break;
                case 2: this._ConInfo.RawDataType = (ushort)TagDataType.TypeID.INT16;
                    break;
                case 3: this._ConInfo.RawDataType = (ushort)TagDataType.TypeID.INT32;
                    break;
                case 4: this._ConInfo.RawDataType = (ushort)TagDataType.TypeID.UINT8;
                    break;
                case 5: this._ConInfo.RawDataType = (ushort)TagDataType.TypeID.UINT16;
                    break;
                case 6: this._ConInfo.RawDataType = (ushort)TagDataType.TypeID.UINT32;
                    break;
                case 7: this._ConInfo.RawDataType = (ushort)TagDataType.TypeID.REAL;
                    break;
                case 8: this._ConInfo.RawDataType = (ushort)TagDataType.TypeID.STRING;
                    break;
                case 9: this._ConInfo.RawDataType = (ushort)TagDataType.TypeID.BIT_STRING;
                    break;
                default: this._ConInfo.RawDataType = (ushort)TagDataType.TypeID.BOOLEAN;
                    break;
            }       

        }

        /// <summary>
        /// Reverse of ComboRawDataTypeToDataType. A stored type outside these ten selects index 0,
        /// so saving afterwards would store BOOLEAN.
        /// </summary>
        public void DataTypeToComboRawDataType()
        {
            switch (((TagDataType.TypeID)_ConInfo.RawDataType))
            {
                case TagDataType.TypeID.BOOLEAN: cbRawDataType.SelectedIndex = 0;
                    break;
                case TagDataType.TypeID.INT8: cbRawDataType.SelectedIndex = 1;
                    break;
                case TagDataType.TypeID.INT16: cbRawDataType.SelectedIndex = 2;
                    break;
                case TagDataType.TypeID.INT32: cbRawDataType.SelectedIndex = 3;
                    break;
                case TagDataType.TypeID.UINT8: cbRawDataType.SelectedIndex = 4;
                    break;
                case TagDataType.TypeID.UINT16: cbRawDataType.SelectedIndex = 5;
                    break;
                case TagDataType.TypeID.UINT32: cbRawDataType.SelectedIndex = 6;
                    break;
                case TagDataType.TypeID.REAL: cbRawDataType.SelectedIndex = 7;
                    break;
                case TagDataType.TypeID.STRING: cbRawDataType.SelectedIndex = 8;
                    break;
                case TagDataType.TypeID.BIT_STRING: cbRawDataType.SelectedIndex = 9;
                    break;
                default: cbRawDataType.SelectedIndex = 0;
                    break;
            }
        }
    }
}
