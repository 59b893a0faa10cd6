/*
 * Add/edit tag dialog for the SAEJ1939 driver: it reuses the base edit tag form, hosts the
 * SAEJ1939 edit tag control, and after base initialization sets its title from the driver
 * resources depending on whether a tag is being added or edited.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using BradeVel.BaseClasses.EditDriver;
using BradeVel.BaseClasses.EditDriver.TagData;
using BradeVel.BaseClasses.EditDriver.TagData.Form;

using BradeVel.BaseClasses.EditDriver.TagData.Control;
using BradeVel.Drivers.SAEJ1939.TagData.Control;

namespace BradeVel.Drivers.SAEJ1939.TagData.Form
{
    public class SAEJ1939_EditTagForm :  EditTagForm
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// 
        private void InitializeComponent()
        {
            this._pnlOKCancel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _pnlOKCancel
            // 
            this._pnlOKCancel.Location = new System.Drawing.Point(20, 74);
            // 
            // _pnlControl
            // 
            this._pnlControl.Size = new System.Drawing.Size(220, 58);
            // 
            // Form
            // 
            this.ClientSize = new System.Drawing.Size(234, 106);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SAEJ1939_EditTagForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this._pnlOKCancel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion Component Designer generated code

        private IContainer components = null;

        //
        // Constructor and Initialized functions
        //
        public SAEJ1939_EditTagForm()
        {
            // Layout only: 234x106 fixed client area, 220x58 control panel, OK/Cancel at (20, 74);
            // no title is set here because Initialize supplies it.
            InitializeComponent();
        }

        //
        // Real functions
        // 
        public override void Initialize(TagFile tagFile, TagInfo tagInfo, IDriverAPIs DrvAPIs, bool EditMode)
        {
            base.Initialize(tagFile, tagInfo, DrvAPIs, EditMode);

            System.Resources.ResourceManager resMgr = SAEJ1939_TAG_Def.GetResourceMgr();
            // EditMode true picks the ED_TAG string and false the ADD_TAG string; because this
            // runs after the base call, nothing in base Initialize can overwrite the title.
            this.Text = (EditMode) ?
                resMgr.GetString("SAEJ1939_EditDataTypeForm_ED_TAG") :
                resMgr.GetString("SAEJ1939_EditDataTypeForm_ADD_TAG");
        }

        protected override EditTagControl NewEditTagControl()
        {
            return new SAEJ1939_EditTagControl();
        }

    } // End of class SAEJ1939_EditTagForm
}  // End of namespace
