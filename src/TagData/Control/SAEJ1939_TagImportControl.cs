/*
 * Customizes tag import for SAEJ1939 by accepting only .csv files and handing their parsing to
 * SAEJ1939_ImportHandler. Initialize loads the PGN data file once per tag file, then drops the
 * source-file page from the analysis view and sets up the file dialog. Analysis builds a fresh
 * SAEJ1939_TagFile parented to a new DriverTagData, and the handler fills the data-type and tag
 * lists. The resulting ImportLog then decides which warning, success, log-file and error-count
 * messages the user sees.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Collections;
using BradeVel.BaseClasses.EditDriver;
using BradeVel.BaseClasses.EditDriver.TagData;
using BradeVel.BaseClasses.EditDriver.TagData.Control;
using BradeVel.BaseClasses.EditDriver.TagData.Control.VirtualMode;
using BradeVel.BaseClasses.EditDriver.TagData.Form;
using BradeVel.BaseClasses.EditDriver.TagData.FileFormat;

namespace BradeVel.Drivers.SAEJ1939.TagData.Control
{
    public class SAEJ1939_TagImportControl
        : TagImportControl
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this._SelectImportFilePanel.SuspendLayout();
            this._FilterOptionPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // SAEJ1939_TagImportControl
            // 
            this.Name = "SAEJ1939_TagImportControl";
            this._SelectImportFilePanel.ResumeLayout( false );
            this._SelectImportFilePanel.PerformLayout();
            this._FilterOptionPanel.ResumeLayout( false );
            this._FilterOptionPanel.PerformLayout();
            this.ResumeLayout( false );
        }

        public SAEJ1939_TagImportControl()
            : base()
        {
            InitializeComponent();
        }

        public override void Initialize( IDriverProperty dp, IDriverAPIs DrvAPIs, TagFile File, uint MyPlcCode )
        {
            base.Initialize( dp, DrvAPIs, File, MyPlcCode );

            // File must be a SAEJ1939_TagFile, or the cast throws.
            SAEJ1939_TagFile tagFile = ( SAEJ1939_TagFile )File;
            //データ型辞書読込
            if( tagFile._PGNDATFileLoaded == false )
            {
                if( false == tagFile.LoadPGNDATFile() )
                {
                    return;
                }
                tagFile._PGNDATFileLoaded = true;
            }


            _AnalyzeListView.RemovePage( TAGLISTVIEW_PAGE_INFO.KIND.SRC_FILE );

            // The path box starts as the dialog's initial directory joined with its default file
            // name.
            _SelectImportFilePath.Text = Path.Combine( _SelectImportFilePathDialog.InitialDirectory, _SelectImportFilePathDialog.FileName );
            _SelectImportFilePathDialog.Filter = SAEJ1939_TAG_Def.GetString( "IMPORT_FILTER_USER" );
            _SelectImportFilePathDialog.Title = SAEJ1939_TAG_Def.GetString( "SelectImportFilePathDialogTitle" );
        }


        protected override int GetProEXFormatImportFilterIndex { get { return 2; } }


        /// <summary>
        /// ファイル解析処理(ベンダーリスト取得)の実処理部分
        /// </summary>
        protected override ImportLog AnalyzeVender( TagDataProgressForm progDlg, ImportFileInfo importFileInfo, out ExportDriverInfo ExportInfo, out ArrayList DataTypeList, out ArrayList TagList, out ArrayList ScopeList, out ArrayList AddrInfoList )
        {
            DriverTagData drvTagData = this._DrvProp.NewDriverTagDataHelper();
            // Every out list starts empty; only DataTypeList and TagList are replaced by the
            // handler, so ScopeList and AddrInfoList stay empty and ExportInfo stays null.
            ExportInfo = null;
            DataTypeList = new ArrayList();
            TagList = new ArrayList();
            ScopeList = new ArrayList();
            AddrInfoList = new ArrayList();

            // The extension is lower-cased first, so "Tags.CSV" passes while "tags.txt" is
            // rejected with FatalError 5.
            string Extension = Path.GetExtension( importFileInfo.FilePath ).ToLower();

            if( 0 != Extension.CompareTo( ".csv" ) )
            {
                ImportLog importLog = new ImportLog( ImportLog.WorkKind.Analyze, importFileInfo.FilePath );
                importLog.FatalError = 5;
                return importLog;
            }

            // Analysis parses into a separate tag file from the driver helper rather than the one
            // passed to Initialize.
            SAEJ1939_TagFile tagFile = (SAEJ1939_TagFile)this._DrvProp.NewTagFileHelper();
            tagFile.Parent = drvTagData;

            //インポートデータハンドラ作成
            SAEJ1939_ImportHandler handler = new SAEJ1939_ImportHandler( progDlg, tagFile, importFileInfo.FilePath );
            // Any non-zero return from Open ends analysis with FatalError 6 before the handler
            // reads any data.
            if( handler.Open() != 0 )
            {
                ImportLog importLog = new ImportLog( ImportLog.WorkKind.Analyze, importFileInfo.FilePath );
                importLog.FatalError = 6;
                return importLog;
            }

            return handler.GetAnalyzeData( out DataTypeList, out TagList );
        }

        protected override void AnalyzeCompleteShowDlg()
        {
            if( this._AnalyzeLog == null )
            {
                return;
            }

            //出力ファイルバージョン不一致 エラー
            if( 7 != this._AnalyzeLog.FatalError )
            {

                uint errorCount = _AnalyzeLog[ImportLog.DataKind.DataType].ErrorCount;        //データ型
                errorCount += _AnalyzeLog[ImportLog.DataKind.Data].ErrorCount;               //変数タグ
                if( 0 != errorCount )
                {
                    string mes = SAEJ1939_TAG_Def.GetString( "MSG_IMPORT_ERRORS" );
                    MessageBox.Show( this.FindForm(), mes, base.ParentForm.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning );
                }
            }
            else
            {
                string mes = TagDef.GetString("FILE_SETTING_MISMATCH");
                MessageBox.Show( this.FindForm(), mes, base.ParentForm.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning );
            }
        }

        protected override void ImportCompleteShowDlg()
        {
            string outFilePath;
            // The log is written before the null check, so output is attempted even when no import
            // log exists.
            uint report = this.OutputImportLog( out outFilePath );

            MessageBoxIcon icon = MessageBoxIcon.Information;
            string strMes = string.Empty;

            if( this._ImportLog == null )
            {
                base.ImportCompleteShowDlg();
                return;
            }
            // The icon turns to Warning only for a fatal error; row error counts add text but keep
            // the Information icon.
            if( 0 == this._ImportLog.FatalError )
            {
                strMes = TagDef.GetString( "XML_INFO_IMPORT_SUCCESS" );
            }
            else
            {
                icon = MessageBoxIcon.Warning;
                strMes = TagDef.GetErrorString( this._ImportLog.FatalError, "" );
            }

            // The log-file note appears only when the user asked for a log: report 0 means it was
            // written, and any other value shows the error message with outFilePath.
            if( true == _UseLogFile.Checked )
            {
                if( 0 == report )
                {
                    strMes += string.Format( "\n{0}", TagDef.GetString( "MSG_OUT_PUT_LOG_IMPORT" ) );
                }
                else
                {
                    strMes += string.Format( "\n{0}", string.Format( TagDef.GetString( "MSG_ERROR_OUT_PUT_LOG" ), outFilePath ) );
                }
            }
            //エラーがあったかを調べる
            uint errorCount = this._ImportLog[ImportLog.DataKind.DataType].ErrorCount;
            errorCount += this._ImportLog[ImportLog.DataKind.Data].ErrorCount;
            if( 0 != errorCount )
            {
                strMes += string.Format( "\n{0}", string.Format( SAEJ1939_TAG_Def.GetString( "MSG_IMPORT_ERRORS" ), outFilePath ) );
            }

            MessageBox.Show( this.FindForm(), strMes, base.ParentForm.Text, MessageBoxButtons.OK, icon );
        }

        /// <summary>
        /// ドライバ固有のタグデータビューを作る
        /// </summary>
        protected override TagListViewControl NewAnalyzeTagListView()
        {
            return new SAEJ1939_TagListViewControl();
        }
    }
}
