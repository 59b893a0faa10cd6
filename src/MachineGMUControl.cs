/*
 * Hosts the tag file selection control and moves its state to and from the driver's property
 * store. On load, the "[node],model" value is parsed into both the initial and the current model
 * and handed to the tag control. The control is then initialized with the PLC code, a 32-file
 * limit and the driver properties. On save, the tag control must have tag data in use. The model
 * key is then updated from the selection and the change status, and unused tag data is removed.
 * Only if the memory box shows at most 100 is the tag file saved. The default button resets the
 * page while keeping the loaded model.
 */
using System;
using System.Drawing;
using BradeVel.BaseClasses.EditDriver;
using BradeVel.Drivers.SAEJ1939.TagData;

namespace BradeVel.Drivers.SAEJ1939
{
  /// <summary>
  /// Setup interface of the machine GMU.
  /// </summary>
  public class MachineGMUControl : BradeVel.BaseClasses.EditDriver.DriverControl
  {
    /// <summary>
    /// Upper bound on tag files, passed to the tag control when it is initialized.
    /// </summary>
    protected const uint SAEJ1939_TAG_FILE_COUNT_MAX = 32;
    private System.Windows.Forms.Button bnDefault;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.TextBox txtPlcModel;

    /// <summary>
    /// PLC code 
    /// </summary>
    private uint _MyPlcCode;
    /// <summary>
    /// initial model
    /// </summary>
    private ushort _InitModel;
    /// <summary>
    /// current model
    /// </summary>
    private ushort _CurrentModel;
    /// <summary>
    /// driver properties
    /// </summary>
    private IDriverProperty _DrvProp;

    /// <summary>
    /// Displays Tag information for downloading.
    /// </summary>
    private SAEJ1939_SelectTagControl _SelectTagControl;

    /// <summary>
    /// Constructure.
    /// </summary>
    /// <param name="DrvProp">driver properties</param>
    /// <param name="MyPlcCode">PLC code</param>
    public MachineGMUControl(IDriverProperty DrvProp, uint MyPlcCode)
    {
      // This call is required by the Windows Form Designer.
      InitializeComponent();

      // added at 26 Dec 2007, for text modificaing
      txtPlcModel = new System.Windows.Forms.TextBox();

      // hide the comment controll
      ControlShow("lbComment", false);

      Group = "guimachinegmu";

      _DrvProp = DrvProp;
      _MyPlcCode = MyPlcCode;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MachineGMUControl));
      this.bnDefault = new System.Windows.Forms.Button();
      this._SelectTagControl = new BradeVel.Drivers.SAEJ1939.SAEJ1939_SelectTagControl();
      this.SuspendLayout();
      // 
      // bnDefault
      // 
      resources.ApplyResources(this.bnDefault, "bnDefault");
      this.bnDefault.Name = "bnDefault";
      this.bnDefault.Click += new System.EventHandler(this.bnDefault_Click);
      // 
      // _SelectTagControl
      // 
      this._SelectTagControl.BackColor = System.Drawing.SystemColors.Control;
      this._SelectTagControl.CanEditTagData = null;
      this._SelectTagControl.EditClicked = null;
      resources.ApplyResources(this._SelectTagControl, "_SelectTagControl");
      this._SelectTagControl.Name = "_SelectTagControl";
      this._SelectTagControl.NewClicked = null;
      this._SelectTagControl.SelectedTagDataListSelectedIndexChange = null;
      this._SelectTagControl.UseTag = false;
      this._SelectTagControl.UseTagDataCheckedChange = null;
      this._SelectTagControl.ViewMode = false;
      // 
      // MachineGMUControl
      // 
      this.Controls.Add(this._SelectTagControl);
      this.Controls.Add(this.bnDefault);
      resources.ApplyResources(this, "$this");
      this.Name = "MachineGMUControl";
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// Save or Load data.
    /// </summary>
    /// <param name="bSave">TRUE: Save </param>
    /// <returns>0 on success; 0xFFFFFFFF when the tag data could not be saved or loaded.</returns>
    public override uint DoDataExchange(bool bSave)
    {
      // Any failure in the tag exchange is reported as the all-ones 32-bit value.
      if (!DDX_SelectedTag(bSave))
        return 0xffffffffu;

      return 0;
    }

    private void UpdatePlcModel(bool IsSave)
    {
      if (IsSave)
      {
        ushort m_PlcModel = this.GetPlcModel();

        m_api[String.Format("[node],{0}", "model")]
          = string.Format("{0:000}", m_PlcModel);

        return;
      }

      try
      {
        ushort PlcModel = ushort.Parse((string)m_api[String.Format("[node],{0}", "model")]);
      }
      catch
      {
      }
    }

    private ushort GetPlcModel()
    {
      return 0;
    }

    /// <summary>
    /// get the data from SelectTagControl
    /// </summary>
    /// <param name="bSave">TRUE: Save</param>
    /// <returns>false when the data is invalid</returns>
    private bool DDX_SelectedTag(bool bSave)
    {
      ushort newModel;
      if (bSave)
      {
        // save format
        newModel = GetPlcModel();
        // Saving with no tag data in use is refused with a message, and focus goes back to the tag
        // control so a file can be picked.
        if (!_SelectTagControl.UseTagData)
        {
          string strErr = SAEJ1939_TAG_Def.GetString("MSG_ERROR_TAGFILE_EMPTY");
          System.Windows.Forms.MessageBox.Show(base.FindForm(), strErr, base.ParentForm.Text
            , System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
          _SelectTagControl.Focus();
          return false;
        }
        
        // If the selected model equals the loaded one and the change status is nonzero, the model
        // key receives the status number itself (1 or 2 per the note below). Otherwise, with tag
        // data in use, it receives the model padded to three digits, e.g. 5 becomes "005".
        newModel = _SelectTagControl.GetSelectedTagModel();
        _SelectTagControl.RemoveUnuseTagData();
       
        #region 1013-1020 sys221 Compare projects (2007-09-18)
        // "0"="TagDatabase unchanged" "1"="New Tag Database" "2"="TagDatabase Modified"
        int ChangeStatus = _SelectTagControl.GetChangeStatus();

        //set the new model only away from default model
        if (_InitModel == newModel && ChangeStatus != 0)
          m_api[String.Format("[node],{0}", "model")] =
            ChangeStatus;
        else if (_SelectTagControl.UseTagData)
          m_api[String.Format("[node],{0}", "model")] =
            string.Format("{0:000}", newModel);
        #endregion

        //max 100 K Tag memory
        if (int.Parse(_SelectTagControl.tbMemory.Text) > 100)
        {
          // Reached when the memory box, read as an integer, exceeds 100, e.g. "101". The model
          // key written above stays changed, but the tag file is not saved.
          string strErr = SAEJ1939_TAG_Def.GetString("MSG_ERROR_FILE_SIZE_EXCEEDED");
          System.Windows.Forms.MessageBox.Show(base.FindForm(), strErr, base.ParentForm.Text
            , System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
          _SelectTagControl.Focus();
          return false;
        }

        _SelectTagControl.SaveTagFile();
      }
      else
      {
        // load format
        ushort model = 0;
        // A missing or unparsable model, including null or a non-string value, falls back to 0;
        // e.g. "012" loads as 12.
        try
        {
          model = ushort.Parse((string)m_api[String.Format("[node],{0}", "model")]);
        }
        catch
        {
          model = 0;
        }
        // The initial and current model start equal; the save step compares the selection against
        // this initial value.
        _InitModel = model;
        _CurrentModel = model;
        _SelectTagControl.InitModel = _InitModel;
        _SelectTagControl.NewModel = _CurrentModel;

        _SelectTagControl.Initialize(_MyPlcCode, SAEJ1939_TAG_FILE_COUNT_MAX, _DrvProp);
        _SelectTagControl.UpdateDPRAMSize();
      }
      return true;
    }

    /// <summary>
    /// Need to obtain Address name.
    /// </summary>
    public override bool NeedObtainAddressName() { return true; }

    /// <summary>
    /// set the using tag
    /// </summary>
    /// <param name="plcName">PLC name</param>
    /// <param name="informations">address informations in use</param>
    /// <returns>always 1</returns>
    public override uint NotifyUsingAddressName(string plcName, AddressInformation[] informations)
    {
      // A tag data helper from the driver properties, the PLC name and the used addresses are
      // wrapped together and handed to the tag control.
      _SelectTagControl.SetUsingTagInfo(new UsingTagInfomation(this._DrvProp.NewDriverTagDataHelper()
        , plcName, informations));
      return 1;
    }

    /// <summary>
    /// handle the default button click event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void bnDefault_Click(object sender, System.EventArgs e)
    {
      // The loaded model is copied first so that, when the reset reports 0, it is written back to
      // this page and to the tag control, keeping the save-time comparison against the loaded
      // model.
      ushort InitModel = _InitModel;

      // The flag is raised on the tag control before the defaults are applied.
      this._SelectTagControl.SkipChageStatusInfoInitializeForDefaultButton = true;
      if (base.SetDefaultValue(true) == 0)
      {
        _InitModel = InitModel;
        this._SelectTagControl.InitModel = InitModel;
      }
    }
  }
}
