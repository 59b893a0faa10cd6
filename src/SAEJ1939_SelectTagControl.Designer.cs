using System.Windows.Forms;

namespace BradeVel.Drivers.SAEJ1939
{
    partial class SAEJ1939_SelectTagControl
    {
        /// <summary> 
        /// 필수 디자이너 변수입니다.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary> 
        /// 사용되는 모든 리소스를 정리합니다.
        /// </summary>
        /// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 구성 요소 디자이너에서 생성한 코드

        /// <summary> 
        /// 디자이너 지원에 필요한 메서드입니다. 
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마세요.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SAEJ1939_SelectTagControl));
            this.lbPercent = new System.Windows.Forms.Label();
            this.lbMemoryUsage = new System.Windows.Forms.Label();
            this.tbMemory = new System.Windows.Forms.TextBox();
            this._TagDataGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // _SelectedTagDataList
            // 
            resources.ApplyResources(this._SelectedTagDataList, "_SelectedTagDataList");
            // 
            // _NewButton
            // 
            resources.ApplyResources(this._NewButton, "_NewButton");
            // 
            // _EditButton
            // 
            resources.ApplyResources(this._EditButton, "_EditButton");
            // 
            // _TagDataGroupBox
            // 
            resources.ApplyResources(this._TagDataGroupBox, "_TagDataGroupBox");
            // 
            // _UseTagData
            // 
            resources.ApplyResources(this._UseTagData, "_UseTagData");
            // 
            // lbPercent
            // 
            resources.ApplyResources(this.lbPercent, "lbPercent");
            this.lbPercent.Name = "lbPercent";
            // 
            // lbMemoryUsage
            // 
            resources.ApplyResources(this.lbMemoryUsage, "lbMemoryUsage");
            this.lbMemoryUsage.Name = "lbMemoryUsage";
            // 
            // tbMemory
            // 
            resources.ApplyResources(this.tbMemory, "tbMemory");
            this.tbMemory.Name = "tbMemory";
            this.tbMemory.ReadOnly = true;
            // 
            // SAEJ1939_SelectTagControl
            // 
            this.Controls.Add(this.lbPercent);
            this.Controls.Add(this.lbMemoryUsage);
            this.Controls.Add(this.tbMemory);
            this.Name = "SAEJ1939_SelectTagControl";
            resources.ApplyResources(this, "$this");
            this.Controls.SetChildIndex(this._TagDataGroupBox, 0);
            this.Controls.SetChildIndex(this.tbMemory, 0);
            this.Controls.SetChildIndex(this.lbMemoryUsage, 0);
            this.Controls.SetChildIndex(this.lbPercent, 0);
            this._TagDataGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lbPercent;
        private System.Windows.Forms.Label lbMemoryUsage;
        public System.Windows.Forms.TextBox tbMemory;
        public System.Windows.Forms.Label lblTagFile;
    }
}
