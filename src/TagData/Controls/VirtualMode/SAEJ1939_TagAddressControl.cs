/*
 * Specializes the shared tag address view for this driver. It applies its own resource layout and
 * sizes the tree list columns from the view's width. It takes the tag and comment column titles
 * from the driver's string resources. It fills the show filter only with user-defined data types
 * read from the loaded tag file, since no basic types are offered.
 */
using System;
using System.Data;
using System.Windows.Forms;
using BradeVel.BaseClasses.EditDriver;
using BradeVel.BaseClasses.EditDriver.TagData;
using BradeVel.BaseClasses.EditDriver.TagData.Control;
using BradeVel.BaseClasses.EditDriver.TagData.Control.VirtualMode;
using System.ComponentModel;

namespace BradeVel.Drivers.SAEJ1939.TagData.Controls.VirtualMode
{
  /// <summary>
  /// Correction COM DV-014. Add the SAEJ1939_TagAddressControl class. 
  /// </summary>
  public class SAEJ1939_TagAddressControl : TagAddressControl
  {
    /// <summary>
    /// Holds designer components; they are released in Dispose only when disposing is true.
    /// </summary>
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Constructor of the class.
    /// </summary>
    /// <param name="DriverID">The driver ID of driver, must be 0.</param>
    public SAEJ1939_TagAddressControl(uint DriverID) : base(DriverID)
    {
      InitializeComponent();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SAEJ1939_TagAddressControl));
      this.SuspendLayout();
      // 
      // cmbShowFilter
      // 
      resources.ApplyResources(this.cmbShowFilter, "cmbShowFilter");
      // 
      // cmbScope
      // 
      resources.ApplyResources(this.cmbScope, "cmbScope");
      // 
      // txtString
      // 
      this.txtString.ReadOnly = false;
      // 
      // imageCalc
      // 
      this.imageCalc.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageCalc.ImageStream")));
      this.imageCalc.Images.SetKeyName(0, "");
      // 
      // SAEJ1939_TagAddressControl
      // 
      this.Name = "SAEJ1939_TagAddressControl";
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion

    /// <summary>
    /// Correction COM-74. Tag Address display error when creating Web monitor designs. Modify the InitializeTreeListView() method. 
    /// </summary>
    protected override void InitializeTreeListView()
    {
      // Widths are set after the base setup, so they take precedence over any it assigned.
      base.InitializeTreeListView();

      // Width per column is the view width split evenly, minus 30, but never under 150, and column
      // index 2 gets the 30 back. Example: width 900 with 4 columns gives 225, then 195 for most
      // columns and 225 for index 2. Width 400 gives 100, then 70, which is raised to 150, and
      // index 2 gets 180. With one column or none, the start value 150 drops to 120 and is raised
      // back to 150.
      int columnSize = 150;
      if (TreeListViewObj.Columns.Count > 1)
        columnSize = TreeListViewObj.Width / TreeListViewObj.Columns.Count;

      columnSize -= 30;

      if (columnSize < 150)
        columnSize = 150;

      foreach (ColumnHeader tagCol in TreeListViewObj.Columns)
      {
        if (tagCol.Index == 2)
          tagCol.Width = columnSize + 30;
        else
          tagCol.Width = columnSize;
      }

      TreeListViewObj.UpdateView();
    }

    /// <summary>
    /// Virtual function. If serveral virtual link channels use the same dll, then the ID is used to 
    /// distinguish them from each other. 
    /// To prevent tag name duplication. 
    /// </summary>
    /// <returns>Return the name in the first column of the tag display area. </returns>
    protected override string GetTreeListViewTagNameColumnName()
    {
      // A new resource manager over the executing assembly's TagDataString resources is built on
      // every call; the title follows the current UI culture, and GetString returns null for a
      // missing key.
      System.Resources.ResourceManager resMgr = new System.Resources.ResourceManager("BradeVel.Drivers.SAEJ1939.TagData.TagDataString", System.Reflection.Assembly.GetExecutingAssembly());
      string tagNameCol = resMgr.GetString("TAG_ADDRESS_COLUMN_TAG");
      
      return tagNameCol;
    }

    /// <summary>
    /// Virtual function. If serveral virtual link channels use the same dll, then the ID is used to 
    /// distinguish them from each other. 
    /// To prevent comment duplication.
    /// </summary>
    /// <returns>Return the name in the second column of the tag display area. </returns>
    protected override string GetTreeListViewCommentColumnName()
    {
      System.Resources.ResourceManager resMgr = new System.Resources.ResourceManager("BradeVel.Drivers.SAEJ1939.TagData.TagDataString", System.Reflection.Assembly.GetExecutingAssembly());
      string tagCommenCol = resMgr.GetString("TAG_ADDRESS_COLUMN_COMMENT");

      return tagCommenCol;
    }

    /// <summary>
    /// For SAEJ1939 driver, there are no basic data types.
    /// </summary>
    protected override void SetShowFilterBasicItem()
    {
    }

    /// <summary>
    /// Correction COM-74. Tag Address display error when creating Web monitor designs. Modify the SetShowFilterUserDefItem() method.
    /// </summary>
    protected override void SetShowFilterUserDefItem()
    {
      // Without a loaded tag file the filter list is left as it is.
      if (TagFileObj == null)
        return;
      // The array has one slot per data type, and a name is stored only at its own index when the
      // type is named and a structure; the sorted array is then handed to the combo box.
      string[] item = new string[TagFileObj.DataTypes.Count];
      for (int i = 0; i < TagFileObj.DataTypes.Count; i++)
      {
        TagDataType tag = (TagDataType)TagFileObj.DataTypes[i];
        if (tag.Name.Length != 0 && tag.Type == (uint)TagDataType.TypeID.STRUCTURE)
        {
          item[i] = tag.Name;
        }
      }
      Array.Sort(item);
      SetCmbBoxItem(cmbShowFilter, item);
    }
  }
}
