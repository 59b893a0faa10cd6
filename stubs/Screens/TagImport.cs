// Stand-in for the host editor's base library (BradeVel.BaseClasses.EditDriver): not the host's code.
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BradeVel.BaseClasses.EditDriver.TagData.Control;
using BradeVel.BaseClasses.EditDriver.TagData.Control.VirtualMode;
using BradeVel.BaseClasses.EditDriver.TagData.FileFormat;
using BradeVel.BaseClasses.EditDriver.TagData.Form;

namespace BradeVel.BaseClasses.EditDriver.TagData
{
    public class ImportExportFileInfoBase
    {
        /// <summary>Extension of the host's own tag file format.</summary>
        public const string COMMON_FILE_EXTENSION = ".tagx";

        public ImportExportFileInfoBase(string FilePath, int FilterIndex)
        {
            this.FilePath = FilePath;
            this.FilterIndex = FilterIndex;
        }

        public string FilePath { get; private set; }
        public int FilterIndex { get; private set; }
    }

    public class ExportFileInfo : ImportExportFileInfoBase
    {
        public ExportFileInfo(string FilePath, int FilterIndex) : base(FilePath, FilterIndex) { }
    }

    /// <summary>The driver that wrote an exported file.</summary>
    public class ExportDriverInfo
    {
    }
}

namespace BradeVel.BaseClasses.EditDriver.TagData.FileFormat
{
    public class ImportFileInfo : ImportExportFileInfoBase
    {
        public ImportFileInfo(string FilePath, int FilterIndex) : base(FilePath, FilterIndex) { }
    }
}

namespace BradeVel.BaseClasses.EditDriver.TagData.Control
{
    /// <summary>
    /// Import of a file into the tag file: the file box, Analyze (which lists what the file holds)
    /// and Import (which adds the analysed data types), with an optional log file.
    /// </summary>
    public class TagImportControl : UserControl
    {
        protected IDriverProperty _DrvProp;
        protected TagFile _TagFile;
        protected ImportLog _AnalyzeLog, _ImportLog;
        protected Panel _SelectImportFilePanel, _FilterOptionPanel;
        protected TextBox _SelectImportFilePath;
        protected OpenFileDialog _SelectImportFilePathDialog = new OpenFileDialog();
        protected CheckBox _UseLogFile;
        protected TagListViewControl _AnalyzeListView;
        private readonly Button _BrowseButton, _AnalyzeButton;
        private ArrayList _DataTypeList = new ArrayList(), _AddrInfoList = new ArrayList();

        public TagImportControl()
        {
            _SelectImportFilePath = new TextBox { Name = "_SelectImportFilePath", Location = new Point(0, 4), Width = 420 };
            _BrowseButton = new Button { Text = "...", Location = new Point(426, 2), Width = 30 };
            _AnalyzeButton = new Button { Text = "Analyze", Location = new Point(462, 2) };
            _BrowseButton.Click += delegate
            {
                if (_SelectImportFilePathDialog.ShowDialog(this) == DialogResult.OK)
                    _SelectImportFilePath.Text = _SelectImportFilePathDialog.FileName;
            };
            _AnalyzeButton.Click += delegate { Analyze(); };
            _SelectImportFilePanel = new Panel { Name = "_SelectImportFilePanel", Dock = DockStyle.Top, Height = 30 };
            _SelectImportFilePanel.Controls.AddRange(new System.Windows.Forms.Control[] { _SelectImportFilePath, _BrowseButton, _AnalyzeButton });
            _UseLogFile = new CheckBox { Name = "_UseLogFile", Text = "Write a log file", AutoSize = true, Location = new Point(0, 4) };
            _FilterOptionPanel = new Panel { Name = "_FilterOptionPanel", Dock = DockStyle.Bottom, Height = 28 };
            _FilterOptionPanel.Controls.Add(_UseLogFile);
            Controls.AddRange(new System.Windows.Forms.Control[] { _SelectImportFilePanel, _FilterOptionPanel });
            Size = new Size(560, 340);
        }

        public virtual void Initialize(IDriverProperty dp, IDriverAPIs DrvAPIs, TagFile File, uint MyPlcCode)
        {
            _DrvProp = dp;
            _TagFile = File;
            _AnalyzeListView = NewAnalyzeTagListView();
            _AnalyzeListView.Dock = DockStyle.Fill;
            _AnalyzeListView.Initialize(DrvAPIs, File.Model, null, null);
            _AnalyzeListView.RemovePage(TAGLISTVIEW_PAGE_INFO.KIND.TAG);
            Controls.Add(_AnalyzeListView);
            _AnalyzeListView.BringToFront();
            _SelectImportFilePathDialog.FilterIndex = GetProEXFormatImportFilterIndex;
        }

        protected virtual TagListViewControl NewAnalyzeTagListView() { return new TagListViewControl(); }
        protected virtual int GetProEXFormatImportFilterIndex { get { return 1; } }

        protected virtual ImportLog AnalyzeVender(TagDataProgressForm progDlg, ImportFileInfo importFileInfo, out ExportDriverInfo ExportInfo, out ArrayList DataTypeList, out ArrayList TagList, out ArrayList ScopeList, out ArrayList AddrInfoList)
        {
            ExportInfo = null;
            DataTypeList = TagList = ScopeList = AddrInfoList = new ArrayList();
            return new ImportLog(ImportLog.WorkKind.Analyze, importFileInfo.FilePath) { FatalError = 5 };
        }

        /// <summary>Analyses the file and lists the data types it holds.</summary>
        private void Analyze()
        {
            ExportDriverInfo exportInfo;
            ArrayList tags, scopes;
            _DataTypeList = new ArrayList();
            _AnalyzeListView.ClearDataTypeInfo();
            using (TagDataProgressForm progress = new TagDataProgressForm())
            {
                _AnalyzeLog = AnalyzeVender(progress, new ImportFileInfo(_SelectImportFilePath.Text, _SelectImportFilePathDialog.FilterIndex),
                    out exportInfo, out _DataTypeList, out tags, out scopes, out _AddrInfoList);
            }
            if (_AnalyzeLog.FatalError != 0)
            {
                MessageBox.Show(FindForm(), TagDef.GetErrorString(_AnalyzeLog.FatalError, _SelectImportFilePath.Text), FindForm().Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                _DataTypeList = new ArrayList();
            }
            foreach (TagDataType type in _DataTypeList)
                _AnalyzeListView.AddDataTypeInfo(type, null, false);
            _AnalyzeListView.UpdateDataTypeView();
            AnalyzeCompleteShowDlg();
        }

        protected virtual void AnalyzeCompleteShowDlg() { }

        /// <summary>Imports the analysed data types into the tag file; false when nothing was analysed.</summary>
        internal bool Import()
        {
            if (_DataTypeList.Count == 0)
                return false;
            _ImportLog = new ImportLog(ImportLog.WorkKind.Import, _SelectImportFilePath.Text);
            _TagFile.ImportDataType(_ImportLog, _DataTypeList, _AddrInfoList, TagFile.OverWriteMode.ASK);
            ImportCompleteShowDlg();
            return true;
        }

        protected virtual void ImportCompleteShowDlg()
        {
            MessageBox.Show(FindForm(), TagDef.GetString("XML_INFO_IMPORT_SUCCESS"), FindForm().Text);
        }

        /// <summary>Writes the import log beside the file when the log option is set; 0 on success.</summary>
        protected uint OutputImportLog(out string outFilePath)
        {
            outFilePath = Path.ChangeExtension(_SelectImportFilePath.Text, ".log");
            if (!_UseLogFile.Checked || _ImportLog == null)
                return 0;
            try
            {
                _ImportLog.Write(outFilePath);
                return 0;
            }
            catch (Exception e)
            {
                return TagDef.GetErrorCodeFromErrorException(e);
            }
        }
    }
}

namespace BradeVel.BaseClasses.EditDriver.TagData.Form
{
    public class TagImportForm : TagDataDialog
    {
        private TagImportControl _Control;

        public TagImportForm()
        {
            _OKButton.Text = "Import";
        }

        public void Initialize(IDriverProperty dp, IDriverAPIs DrvAPIs, TagFile File, uint MyPlcCode)
        {
            _Control = NewTagImportControl();
            SetControl(_Control);
            _Control.Initialize(dp, DrvAPIs, File, MyPlcCode);
        }

        protected virtual TagImportControl NewTagImportControl() { return new TagImportControl(); }

        protected override void OnOK()
        {
            if (_Control.Import())
                base.OnOK();
        }
    }

    /// <summary>A small window that shows the progress of a long task.</summary>
    public class TagDataProgressForm : System.Windows.Forms.Form
    {
        private ICounterOwner _Owner;

        public TagDataProgressForm()
        {
            Text = "Working...";
            Size = new Size(260, 80);
            StartPosition = FormStartPosition.CenterScreen;
        }

        public void SetCounterOwner(ICounterOwner owner)
        {
            _Owner = owner;
        }
    }

    /// <summary>Asks what to do with data that exists already.</summary>
    public class TagDataConfirmForm : System.Windows.Forms.Form
    {
        public enum TagDataDialogResult { CANCEL, OVERWRITE, OVERWRITEALL, SKIP, SKIPALL }

        public TagDataConfirmForm(string title, string message, Icon icon)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(440, 110);
            Controls.Add(new PictureBox { Image = icon.ToBitmap(), Location = new Point(10, 10), Size = new Size(32, 32) });
            Controls.Add(new Label { Text = message, Location = new Point(50, 10), Size = new Size(380, 50) });
            string[] texts = { "Overwrite", "Overwrite all", "Skip", "Skip all", "Cancel" };
            TagDataDialogResult[] answers = { TagDataDialogResult.OVERWRITE, TagDataDialogResult.OVERWRITEALL, TagDataDialogResult.SKIP, TagDataDialogResult.SKIPALL, TagDataDialogResult.CANCEL };
            for (int i = 0; i < texts.Length; i++)
            {
                TagDataDialogResult answer = answers[i];
                Button button = new Button { Text = texts[i], Location = new Point(10 + i * 86, 72), Width = 80 };
                button.Click += delegate { DlgResult = answer; Close(); };
                Controls.Add(button);
            }
        }

        public TagDataDialogResult DlgResult { get; private set; }
    }
}
