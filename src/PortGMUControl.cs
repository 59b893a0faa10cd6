/*
 * Edits a unit's port settings: a 64-bit identity value typed as hexadecimal, a preferred bus
 * address from 0 to 253, and a baud rate picked from two entries. DoDataExchange moves these
 * values between the controls and the driver's property store under "[gmu]" keys, writing the
 * identity as a 16-digit uppercase hex string. The last valid identity is kept in a field. It is
 * restored whenever the text box holds something that does not parse, whether the text is being
 * saved, leaves the box or comes back from the name dialog.
 */
using System;
using BradeVel.BaseClasses.EditDriver;
using System.Resources;
using System.Reflection;

namespace BradeVel.Drivers.SAEJ1939
{
  public class PortGMUControl : BradeVel.BaseClasses.EditDriver.DriverControl
  {
    private System.Windows.Forms.Button bnDefault;
    private System.Windows.Forms.Label lbName;
    private System.Windows.Forms.Label lbAddress;
    private System.Windows.Forms.Label lbSpeed;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.Windows.Forms.NumericUpDown udAddress;
    private System.Windows.Forms.TextBox tbName;
    private System.Windows.Forms.Button btNameConfig;
    private System.Windows.Forms.ComboBox cbSpeed;
    private System.Windows.Forms.Label lbHex;
    private System.ComponentModel.IContainer components;

    //存取名值（64位）的初始值、用来判断所作的修改是否有效
    private ulong _NameOriginalValue;

    /// <summary>
    /// Construction.
    /// </summary>
    public PortGMUControl()
    {
      // This call is required by the Windows Form Designer.
      InitializeComponent();

      // hide the comment control
      ControlShow( "lbComment", false );

      // set the address range
      this.udAddress.Minimum = 0;
      this.udAddress.Maximum = 253;

      // Default set:  speed 250K
      this.cbSpeed.SelectedIndex = 0;

      // Default set: name
      this.tbName.Text = "0000000000000000";
      // Keeps the fallback in step with the default text, so a bad entry before any load reverts
      // to all zeros.
      this._NameOriginalValue = 0;

      // Each property key is paired with the caption of its label in the base class's title table.
      m_TitleTbl[ String.Format( "[gmu],{0}", "name" ) ]=	lbName.Text;
      m_TitleTbl[ String.Format( "[gmu],{0}", "preferredaddress" ) ]=	lbAddress.Text;
      m_TitleTbl[ String.Format( "[gmu],{0}", "baudrate" ) ]=lbSpeed.Text;

      Group = "guiportgmu";
    }

    #region Component Designer generated code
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

    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PortGMUControl));
      this.bnDefault = new System.Windows.Forms.Button();
      this.lbName = new System.Windows.Forms.Label();
      this.udAddress = new System.Windows.Forms.NumericUpDown();
      this.lbAddress = new System.Windows.Forms.Label();
      this.lbSpeed = new System.Windows.Forms.Label();
      this.tbName = new System.Windows.Forms.TextBox();
      this.btNameConfig = new System.Windows.Forms.Button();
      this.cbSpeed = new System.Windows.Forms.ComboBox();
      this.lbHex = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.udAddress)).BeginInit();
      this.SuspendLayout();
      // 
      // bnDefault
      // 
      resources.ApplyResources(this.bnDefault, "bnDefault");
      this.bnDefault.Name = "bnDefault";
      this.bnDefault.Click += new System.EventHandler(this.bnDefault_Click);
      // 
      // lbName
      // 
      resources.ApplyResources(this.lbName, "lbName");
      this.lbName.Name = "lbName";
      // 
      // udAddress
      // 
      resources.ApplyResources(this.udAddress, "udAddress");
      this.udAddress.Maximum = new decimal(new int[] {
            253,
            0,
            0,
            0});
      this.udAddress.Name = "udAddress";
      // 
      // lbAddress
      // 
      resources.ApplyResources(this.lbAddress, "lbAddress");
      this.lbAddress.Name = "lbAddress";
      // 
      // lbSpeed
      // 
      resources.ApplyResources(this.lbSpeed, "lbSpeed");
      this.lbSpeed.Name = "lbSpeed";
      // 
      // tbName
      // 
      resources.ApplyResources(this.tbName, "tbName");
      this.tbName.Name = "tbName";
      this.tbName.Leave += new System.EventHandler(this.tbName_Leave);
      // 
      // btNameConfig
      // 
      resources.ApplyResources(this.btNameConfig, "btNameConfig");
      this.btNameConfig.Name = "btNameConfig";
      this.btNameConfig.Click += new System.EventHandler(this.btNameConfig_Click);
      // 
      // cbSpeed
      // 
      this.cbSpeed.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      resources.ApplyResources(this.cbSpeed, "cbSpeed");
      this.cbSpeed.Items.AddRange(new object[] {
            resources.GetString("cbSpeed.Items"),
            resources.GetString("cbSpeed.Items1")});
      this.cbSpeed.Name = "cbSpeed";
      // 
      // lbHex
      // 
      resources.ApplyResources(this.lbHex, "lbHex");
      this.lbHex.Name = "lbHex";
      // 
      // PortGMUControl
      // 
      this.Controls.Add(this.tbName);
      this.Controls.Add(this.lbHex);
      this.Controls.Add(this.cbSpeed);
      this.Controls.Add(this.btNameConfig);
      this.Controls.Add(this.lbSpeed);
      this.Controls.Add(this.udAddress);
      this.Controls.Add(this.lbAddress);
      this.Controls.Add(this.lbName);
      this.Controls.Add(this.bnDefault);
      this.Name = "PortGMUControl";
      resources.ApplyResources(this, "$this");
      ((System.ComponentModel.ISupportInitialize)(this.udAddress)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    /// <summary>
    /// Save or load the port settings.
    /// </summary>
    /// <param name="bSave">TRUE: Save</param>
    /// <returns>0 on success, 0xffff on error.</returns>
    public override uint DoDataExchange( bool bSave ) 
    {
      // deal with the General: name
      string strValue;
      // The identity is handled first; on save it is written before the address is checked, so a
      // later address error leaves the new identity already stored.
      string myKey = String.Format( "[gmu],{0}", "name" );
      if( bSave )
      {
        try
        {
          // The hex parse accepts up to 16 significant digits; e.g. "1A" is stored as
          // "000000000000001A", while a non-hex character or a 17th significant digit throws and
          // lands in the catch.
          ulong nameValue = Convert.ToUInt64( this.tbName.Text, 16 );
          m_api[myKey] = nameValue.ToString( "X16" );
        }
        catch( Exception )
        {
          // The box is reset to the last valid identity and focused, and 0xffff stops the exchange
          // before the address and speed are touched.
          ulong nameValue = this._NameOriginalValue;
          this.tbName.Text = nameValue.ToString( "X16" );
          this.tbName.Focus();
          return 0xffff;
        }
        
      }
      else
      {
        // A missing key is filled from the driver's default so loading can continue; if it is
        // still null afterwards, loading stops with 0xffff.
        if( null == m_api[myKey] )
        {
          string tmp="";
          m_api.GetDefaultProperty( myKey, ref tmp );
          m_api[myKey] = tmp;
        }//if( null == m_api[myKey] )

        if( null == m_api[myKey] )
          return 0xffff;
        
        strValue = (string)m_api[myKey];
        try
        {
          ulong nameValue = Convert.ToUInt64( strValue, 16 );
          _NameOriginalValue = nameValue; 
          this.tbName.Text = nameValue.ToString( "X16" );
        }
        catch( Exception )
        {
          return 0xffff;
        }

        if( m_IsSummary && tbName.Visible )
          AddSummary( myKey, tbName.Text );
      }
      if (bSave == true)
      {
          // The address is checked before DDX_Text stores it. On failure a message shows the error
          // text followed by the range from Minimum to Maximum, e.g. " 0-253", and focus returns
          // to the box.
          if (!CheckValueBeforeSave(this.udAddress))
          {
              string pluginNameSpace = string.Format("{0}.String", this.GetType().Namespace);
              ResourceManager rm = new ResourceManager(pluginNameSpace, Assembly.GetExecutingAssembly());
              string errString = rm.GetString("AddressError");
              String[] arrString = { errString, 
                                   " ",
                                   this.udAddress.Minimum.ToString(),
                                   "-",
                                   this.udAddress.Maximum.ToString()
                                 };
              System.Windows.Forms.MessageBox.Show(String.Concat(arrString), rm.GetString("Name"));
              this.udAddress.Focus();
              return 0xffff;
          }          
      }
      DDX_Text( bSave, this.udAddress, String.Format( "[gmu],{0}", "preferredaddress" ) );
      // The two speed entries are paired with the stored values "0" and "1".
      DDX_Combo( bSave, this.cbSpeed, String.Format( "[gmu],{0}", "baudrate" ), new string[]{"0", "1"} );

      return 0;
    }

       
    private void bnDefault_Click( object sender, System.EventArgs e )
    {
      this.SetDefaultValue( true );
    }
    /// <summary>
    ///	check value before save
    /// <param name="udCheckItem">the item that will check</param>
    /// <returns>success return true, else return false</returns>
    /// </summary>
    private bool CheckValueBeforeSave(System.Windows.Forms.NumericUpDown udCheckItem)
    {
        // Text is parsed as a 16-bit unsigned number, so empty text, a minus sign, letters or
        // anything above 65535 fail in the catch. A parsed value such as 300 still fails the range
        // test against Maximum 253. Value is checked as well because it can lag behind text that
        // is typed but not yet committed.
        uint value = 0;
        try
        {
            value = Convert.ToUInt16(udCheckItem.Text);
        }
        catch{
            return false;
        }
        if (value < udCheckItem.Minimum
            || value > udCheckItem.Maximum
            || udCheckItem.Value < udCheckItem.Minimum
            || udCheckItem.Value > udCheckItem.Maximum
           )
        {
            return false;
        }
        return true;
    }

    private void btNameConfig_Click(object sender, System.EventArgs e)
    {
      // The dialog starts from the current text; on OK its text is copied back and validated like
      // a manual edit.
      PortNameConfig dlg = new PortNameConfig( this.tbName.Text );
      System.Windows.Forms.DialogResult res = dlg.ShowDialog(this);
      if( res == System.Windows.Forms.DialogResult.OK )
      {
        this.tbName.Text = dlg.tbName.Text;
        this.CheckValidName();
      }
      dlg.Dispose();
    }

    private void tbName_Leave(object sender, System.EventArgs e)
    {
      this.CheckValidName();
    }

    /// <summary>
    /// Parses the box as hex. On failure it restores and focuses the last valid identity; on
    /// success the parsed value becomes the new fallback. For example, typing "FF" and then "ZZ"
    /// reverts the box to "00000000000000FF".
    /// </summary>
    private void CheckValidName()
    {
      try
      {
        ulong nameValue = Convert.ToUInt64( this.tbName.Text, 16 );
      }
      catch( Exception )
      {
        ulong nameValue = this._NameOriginalValue;
        this.tbName.Text = nameValue.ToString( "X16" );
        this.tbName.Focus();
        return;
      }
      this._NameOriginalValue = Convert.ToUInt64( this.tbName.Text, 16 );
    }
   }
}
