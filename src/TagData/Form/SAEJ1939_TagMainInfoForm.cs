/*
 * Fixed-size, non-resizable dialog titled "PGN List" that reuses the base tag main info form and
 * only swaps in the SAEJ1939 main info control and its own layout sizes.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BradeVel.BaseClasses.EditDriver.TagData.Control;
using BradeVel.BaseClasses.EditDriver.TagData.Form;
using BradeVel.Drivers.SAEJ1939.TagData.Control;

namespace BradeVel.Drivers.SAEJ1939.TagData.Form
{
    public class SAEJ1939_TagMainInfoForm : TagMainInfoForm
    {
        protected override void Dispose(bool disposing)
        {
            // components stays null unless the designer adds any, and managed parts are released
            // only on an explicit Dispose, not from the finalizer.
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
            this._pnlOKCancel.Location = new System.Drawing.Point(18, 69);
            // 
            // _pnlControl
            // 
            this._pnlControl.Size = new System.Drawing.Size(218, 53);
            // 
            // Form
            // 
            this.ClientSize = new System.Drawing.Size(232, 101);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SAEJ1939_TagMainInfoForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "PGN List";
            this._pnlOKCancel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion Component Designer generated code

        private IContainer components = null;

        //
        // Constructor and Initialized functions
        //

        public SAEJ1939_TagMainInfoForm()
        {
            // Sets a 232x101 client area with a 218x53 control panel and moves the OK/Cancel panel
            // to y 69.
            InitializeComponent();
        }

        //
        // Real functions
        //

        protected override TagMainInfoControl NewTagMainInfoControl()
        {
            return new SAEJ1939_TagMainInfoControl();
        }
    } // End of class SAEJ1939_TagMainInfoForm

}
