/*
 * Edits a 64-bit name as ten packed bit fields and shows the full value as 16 hex digits in a
 * read-only box. UpdateDialog breaks a value into the controls. Each control's handler then clears
 * its own bits in m_ullName, ORs in the new value and refreshes the text. Every handler shares the
 * one m_ullName field, so each edit changes only its own bit range. The control maxima match the
 * field widths, so every decoded field fits its control.
 */
namespace BradeVel.Drivers.SAEJ1939
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	// Dialog for editing the fields of a 64-bit port name
    public class PortNameConfig : Form 
	{
		private Button btCancel;
		private Button btOK;
		public  Label  lbArbitrary;
		public  Label   lbIndustryGroup;
		public  TextBox  tbName;
		private Label   lbName;
		public  Label   lbVehicleInstance;
		public  NumericUpDown udVehicleInstance;
		public  CheckBox chReserved;
		public ComboBox cbIndustryGroup;
		public NumericUpDown udVehicle;
		public Label lbVehicle;
		public Label lbReserved;
		public NumericUpDown udFunction;
		public Label lbFunction;
		public NumericUpDown udFunctionInstance;
		public Label lbFunctionInstance;
		public NumericUpDown udECUInstance;
		public Label lbECUInstance;
		public NumericUpDown udManufacturerCode;
		public Label lbManufacturer;
		public NumericUpDown udIdentity;
		public Label lbIdentity;
		public CheckBox chArbitrary;
		/// <summary>
		/// The working name. Handlers change it field by field, and UpdateDialog(string) overwrites
		/// it in full.
		/// </summary>
		public ulong m_ullName;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public PortNameConfig(string strName) 
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Loads the initial controls from the hex text passed in.
			UpdateDialog(strName);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) 
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() 
		{
		    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PortNameConfig));
            this.btCancel = new System.Windows.Forms.Button();
            this.btOK = new System.Windows.Forms.Button();
            this.lbArbitrary = new System.Windows.Forms.Label();
            this.lbVehicleInstance = new System.Windows.Forms.Label();
            this.lbIndustryGroup = new System.Windows.Forms.Label();
            this.udVehicleInstance = new System.Windows.Forms.NumericUpDown();
            this.chArbitrary = new System.Windows.Forms.CheckBox();
            this.chReserved = new System.Windows.Forms.CheckBox();
            this.tbName = new System.Windows.Forms.TextBox();
            this.lbName = new System.Windows.Forms.Label();
            this.cbIndustryGroup = new System.Windows.Forms.ComboBox();
            this.udVehicle = new System.Windows.Forms.NumericUpDown();
            this.lbVehicle = new System.Windows.Forms.Label();
            this.lbReserved = new System.Windows.Forms.Label();
            this.udFunction = new System.Windows.Forms.NumericUpDown();
            this.lbFunction = new System.Windows.Forms.Label();
            this.udFunctionInstance = new System.Windows.Forms.NumericUpDown();
            this.lbFunctionInstance = new System.Windows.Forms.Label();
            this.udECUInstance = new System.Windows.Forms.NumericUpDown();
            this.lbECUInstance = new System.Windows.Forms.Label();
            this.udManufacturerCode = new System.Windows.Forms.NumericUpDown();
            this.lbManufacturer = new System.Windows.Forms.Label();
            this.udIdentity = new System.Windows.Forms.NumericUpDown();
            this.lbIdentity = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.udVehicleInstance)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udVehicle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udFunction)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udFunctionInstance)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udECUInstance)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udManufacturerCode)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udIdentity)).BeginInit();
            this.SuspendLayout();
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.Name = "btCancel";
            // 
            // btOK
            // 
            this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.btOK, "btOK");
            this.btOK.Name = "btOK";
            // 
            // lbArbitrary
            // 
            resources.ApplyResources(this.lbArbitrary, "lbArbitrary");
            this.lbArbitrary.Name = "lbArbitrary";
            // 
            // lbVehicleInstance
            // 
            resources.ApplyResources(this.lbVehicleInstance, "lbVehicleInstance");
            this.lbVehicleInstance.Name = "lbVehicleInstance";
            // 
            // lbIndustryGroup
            // 
            resources.ApplyResources(this.lbIndustryGroup, "lbIndustryGroup");
            this.lbIndustryGroup.Name = "lbIndustryGroup";
            // 
            // udVehicleInstance
            // 
            this.udVehicleInstance.AccessibleRole = System.Windows.Forms.AccessibleRole.Text;
            resources.ApplyResources(this.udVehicleInstance, "udVehicleInstance");
            this.udVehicleInstance.Maximum = new decimal(new int[] {
            15,
            0,
            0,
            0});
            this.udVehicleInstance.Name = "udVehicleInstance";
            this.udVehicleInstance.ValueChanged += new System.EventHandler(this.udVehicleInstance_ValueChanged);
            this.udVehicleInstance.Leave += new System.EventHandler(this.udVehicleInstance_ValueChanged);
            // 
            // chArbitrary
            // 
            resources.ApplyResources(this.chArbitrary, "chArbitrary");
            this.chArbitrary.Name = "chArbitrary";
            this.chArbitrary.CheckedChanged += new System.EventHandler(this.chArbitrary_CheckedChanged);
            // 
            // chReserved
            // 
            resources.ApplyResources(this.chReserved, "chReserved");
            this.chReserved.Name = "chReserved";
            this.chReserved.CheckStateChanged += new System.EventHandler(this.chReserved_CheckStateChanged);
            // 
            // tbName
            // 
            this.tbName.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.tbName, "tbName");
            this.tbName.Name = "tbName";
            this.tbName.ReadOnly = true;
            // 
            // lbName
            // 
            resources.ApplyResources(this.lbName, "lbName");
            this.lbName.Name = "lbName";
            // 
            // cbIndustryGroup
            // 
            this.cbIndustryGroup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbIndustryGroup, "cbIndustryGroup");
            this.cbIndustryGroup.Items.AddRange(new object[] {
            resources.GetString("cbIndustryGroup.Items"),
            resources.GetString("cbIndustryGroup.Items1"),
            resources.GetString("cbIndustryGroup.Items2"),
            resources.GetString("cbIndustryGroup.Items3"),
            resources.GetString("cbIndustryGroup.Items4"),
            resources.GetString("cbIndustryGroup.Items5"),
            resources.GetString("cbIndustryGroup.Items6"),
            resources.GetString("cbIndustryGroup.Items7")});
            this.cbIndustryGroup.Name = "cbIndustryGroup";
            this.cbIndustryGroup.SelectedValueChanged += new System.EventHandler(this.cbIndustryGroup_SelectedValueChanged);
            // 
            // udVehicle
            // 
            this.udVehicle.AccessibleRole = System.Windows.Forms.AccessibleRole.Text;
            resources.ApplyResources(this.udVehicle, "udVehicle");
            this.udVehicle.Maximum = new decimal(new int[] {
            127,
            0,
            0,
            0});
            this.udVehicle.Name = "udVehicle";
            this.udVehicle.ValueChanged += new System.EventHandler(this.udVehicle_ValueChanged);
            this.udVehicle.Leave += new System.EventHandler(this.udVehicle_ValueChanged);
            // 
            // lbVehicle
            // 
            resources.ApplyResources(this.lbVehicle, "lbVehicle");
            this.lbVehicle.Name = "lbVehicle";
            // 
            // lbReserved
            // 
            resources.ApplyResources(this.lbReserved, "lbReserved");
            this.lbReserved.Name = "lbReserved";
            // 
            // udFunction
            // 
            this.udFunction.AccessibleRole = System.Windows.Forms.AccessibleRole.Text;
            resources.ApplyResources(this.udFunction, "udFunction");
            this.udFunction.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.udFunction.Name = "udFunction";
            this.udFunction.ValueChanged += new System.EventHandler(this.udFunction_ValueChanged);
            this.udFunction.Leave += new System.EventHandler(this.udFunction_ValueChanged);
            // 
            // lbFunction
            // 
            resources.ApplyResources(this.lbFunction, "lbFunction");
            this.lbFunction.Name = "lbFunction";
            // 
            // udFunctionInstance
            // 
            this.udFunctionInstance.AccessibleRole = System.Windows.Forms.AccessibleRole.Text;
            resources.ApplyResources(this.udFunctionInstance, "udFunctionInstance");
            this.udFunctionInstance.Maximum = new decimal(new int[] {
            31,
            0,
            0,
            0});
            this.udFunctionInstance.Name = "udFunctionInstance";
            this.udFunctionInstance.ValueChanged += new System.EventHandler(this.udFunctionInstance_ValueChanged);
            this.udFunctionInstance.Leave += new System.EventHandler(this.udFunctionInstance_ValueChanged);
            // 
            // lbFunctionInstance
            // 
            resources.ApplyResources(this.lbFunctionInstance, "lbFunctionInstance");
            this.lbFunctionInstance.Name = "lbFunctionInstance";
            // 
            // udECUInstance
            // 
            this.udECUInstance.AccessibleRole = System.Windows.Forms.AccessibleRole.Text;
            resources.ApplyResources(this.udECUInstance, "udECUInstance");
            this.udECUInstance.Maximum = new decimal(new int[] {
            7,
            0,
            0,
            0});
            this.udECUInstance.Name = "udECUInstance";
            this.udECUInstance.ValueChanged += new System.EventHandler(this.udECUInstance_ValueChanged);
            this.udECUInstance.Leave += new System.EventHandler(this.udECUInstance_ValueChanged);
            // 
            // lbECUInstance
            // 
            resources.ApplyResources(this.lbECUInstance, "lbECUInstance");
            this.lbECUInstance.Name = "lbECUInstance";
            // 
            // udManufacturerCode
            // 
            this.udManufacturerCode.AccessibleRole = System.Windows.Forms.AccessibleRole.Text;
            resources.ApplyResources(this.udManufacturerCode, "udManufacturerCode");
            this.udManufacturerCode.Maximum = new decimal(new int[] {
            2047,
            0,
            0,
            0});
            this.udManufacturerCode.Name = "udManufacturerCode";
            this.udManufacturerCode.ValueChanged += new System.EventHandler(this.udManufacturerCode_ValueChanged);
            this.udManufacturerCode.Leave += new System.EventHandler(this.udManufacturerCode_ValueChanged);
            // 
            // lbManufacturer
            // 
            resources.ApplyResources(this.lbManufacturer, "lbManufacturer");
            this.lbManufacturer.Name = "lbManufacturer";
            // 
            // udIdentity
            // 
            this.udIdentity.AccessibleRole = System.Windows.Forms.AccessibleRole.Text;
            resources.ApplyResources(this.udIdentity, "udIdentity");
            this.udIdentity.Maximum = new decimal(new int[] {
            2097151,
            0,
            0,
            0});
            this.udIdentity.Name = "udIdentity";
            this.udIdentity.ValueChanged += new System.EventHandler(this.udIdentity_ValueChanged);
            this.udIdentity.Leave += new System.EventHandler(this.udIdentity_ValueChanged);
            // 
            // lbIdentity
            // 
            resources.ApplyResources(this.lbIdentity, "lbIdentity");
            this.lbIdentity.Name = "lbIdentity";
            // 
            // PortNameConfig
            // 
            this.AcceptButton = this.btOK;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.udIdentity);
            this.Controls.Add(this.lbIdentity);
            this.Controls.Add(this.udManufacturerCode);
            this.Controls.Add(this.lbManufacturer);
            this.Controls.Add(this.udECUInstance);
            this.Controls.Add(this.lbECUInstance);
            this.Controls.Add(this.udFunctionInstance);
            this.Controls.Add(this.lbFunctionInstance);
            this.Controls.Add(this.udFunction);
            this.Controls.Add(this.lbFunction);
            this.Controls.Add(this.lbReserved);
            this.Controls.Add(this.udVehicle);
            this.Controls.Add(this.lbVehicle);
            this.Controls.Add(this.cbIndustryGroup);
            this.Controls.Add(this.tbName);
            this.Controls.Add(this.lbName);
            this.Controls.Add(this.chReserved);
            this.Controls.Add(this.chArbitrary);
            this.Controls.Add(this.udVehicleInstance);
            this.Controls.Add(this.lbIndustryGroup);
            this.Controls.Add(this.lbVehicleInstance);
            this.Controls.Add(this.lbArbitrary);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PortNameConfig";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            ((System.ComponentModel.ISupportInitialize)(this.udVehicleInstance)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udVehicle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udFunction)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udFunctionInstance)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udECUInstance)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udManufacturerCode)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udIdentity)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		private void chArbitrary_CheckedChanged(object sender, System.EventArgs e)
		{
			// Sets or clears only bit 63. The compound assignments inside the ternary leave the
			// same result as a plain assignment.
			m_ullName = chArbitrary.Checked ? m_ullName |=  (1ul<<63) : m_ullName &= ~(1ul<<63);
			UpdateName(m_ullName);
		}

		private void cbIndustryGroup_SelectedValueChanged(object sender, System.EventArgs e)
		{
			// Industry group uses bits 60–62. For example, SelectedIndex 2 gives 2<<60 =
			// 0x2000000000000000.
			ulong msk = 7; 
			m_ullName &= ~(msk<<60);
			msk = (ulong) (cbIndustryGroup.SelectedIndex);
			m_ullName |= (msk & 7) <<60;
			UpdateName(m_ullName);
		}

		private void udVehicleInstance_ValueChanged(object sender, System.EventArgs e)
		{
			// The handlers share one pattern: build a mask of the field width, clear those bits,
			// then OR in the control value masked and shifted. Here that is 4 bits at 56.
			ulong msk = 15; 
			m_ullName &= ~(msk<<56);
			msk = (ulong) (udVehicleInstance.Value);
			m_ullName |= (msk & 15) <<56;
			UpdateName(m_ullName);
		}

		private void udVehicle_ValueChanged(object sender, System.EventArgs e)
		{
			ulong msk = 127; 
			m_ullName &= ~(msk<<49);
			msk = (ulong) (udVehicle.Value);
			m_ullName |= (msk & 127) <<49;
			UpdateName(m_ullName);		
		}

		private void chReserved_CheckStateChanged(object sender, System.EventArgs e)
		{
			m_ullName = chReserved.Checked ? m_ullName |=  (1ul<<48) : m_ullName &= ~(1ul<<48);
			UpdateName(m_ullName);
		}

		private void udFunction_ValueChanged(object sender, System.EventArgs e)
		{
			ulong msk = 255; 
			m_ullName &= ~(msk<<40);
			msk = (ulong) (udFunction.Value);
			m_ullName |= (msk & 255) <<40;
			UpdateName(m_ullName);		
		}

		private void udFunctionInstance_ValueChanged(object sender, System.EventArgs e)
		{
			ulong msk = 31; 
			m_ullName &= ~(msk<<35);
			msk = (ulong) (udFunctionInstance.Value);
			m_ullName |= (msk & 31) <<35;
			UpdateName(m_ullName);		
		}

		private void udECUInstance_ValueChanged(object sender, System.EventArgs e)
		{
			ulong msk = 7; 
			m_ullName &= ~(msk<<32);
			msk = (ulong) (udECUInstance.Value);
			m_ullName |= (msk & 7) <<32;
			UpdateName(m_ullName);		
		}

		private void udManufacturerCode_ValueChanged(object sender, System.EventArgs e)
		{
			ulong msk = 2047; 
			m_ullName &= ~(msk<<21);
			msk = (ulong) udManufacturerCode.Value;
			m_ullName |= (msk&2047) <<21;
			UpdateName(m_ullName);		
		}

		private void udIdentity_ValueChanged(object sender, System.EventArgs e)
		{
			ulong msk = 2097151;
			// Identity uses the low 21 bits, so it needs no shift. 2097151 is 2^21−1.
			m_ullName &= ~msk;
			msk = (ulong) udIdentity.Value;
			m_ullName |= (msk&2097151);
			UpdateName(m_ullName);		
		}

		public void UpdateDialog(string strName)
		{
			ulong ulName;
			// Text that is not valid hexadecimal or does not fit in 64 bits leads to 0.
			try{ ulName = Convert.ToUInt64(strName,16);}
			catch {ulName = 0;}
			UpdateDialog(ulName);
			// Assigned after the controls are set. Handlers only fire for controls whose value
			// actually changes, so fields left unchanged would keep stale bits without this.
			m_ullName = ulName;
		}

		public void UpdateDialog(ulong ullName)
		{
			UpdateName(ullName);
			// Setting each control raises its change handler, which writes into m_ullName.
			chArbitrary.Checked       = (((ullName>>63) & 1) == 1) ? true : false;
			// The three bits give an index from 0 to 7, and the combo box holds exactly eight
			// items.
			cbIndustryGroup.SelectedIndex = (int)((ullName>>60) & 7);
			udVehicleInstance.Value         = (decimal)((ullName>>56) & 15);
			udVehicle.Value         = (decimal)((ullName>>49) & 127);
			chReserved.Checked        = (((ullName>>48) & 1) == 1) ? true : false;
			udFunction.Value        = (decimal)((ullName>>40) & 255);
			udFunctionInstance.Value= (decimal)((ullName>>35) & 31);
			udECUInstance.Value     = (decimal)((ullName>>32) & 7);
			udManufacturerCode.Value= (decimal)((ullName>>21) & 2047);
			udIdentity.Value        = (decimal)((ullName)     & 2097151);
		}

		public void UpdateName(ulong ullName)
		{
			// X16 writes 16 uppercase hex digits padded with zeros, for example 2 becomes
			// 0000000000000002.
			tbName.Text = ullName.ToString("X16");
		}
	}
}
