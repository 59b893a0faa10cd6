/*
 * Adapts the shared tag-editing control to the SAE J1939 driver. It supplies the driver's own list
 * view, tag, data-type and import forms, and adds a list-type combo box that narrows the tag list:
 * index 1 keeps tags accepted by GetTXList, index 2 keeps tags accepted by GetRXList, and any
 * other index applies no filter. Data types of kind STRUCT feed both the data-type view and the
 * data-type filter combo, and each successful tag add, edit or delete rebuilds them through
 * UpdateDataTypeList, which then refreshes the filter. Scope add, edit and delete always return
 * false, and import and export are disabled while the scope page is shown. Vendor export writes a
 * tab-separated table with one row per SPN of each STRUCT data type, taking the PGN, priority and
 * conversion settings from the tag file.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using BradeVel.BaseClasses.EditDriver.TagData;
using BradeVel.BaseClasses.EditDriver.TagData.Control;
using BradeVel.BaseClasses.EditDriver.TagData.Form;
using BradeVel.Drivers.SAEJ1939.TagData.Form;
using BradeVel.BaseClasses.EditDriver;

namespace BradeVel.Drivers.SAEJ1939.TagData.Control
{
    /// <summary>
    /// タグ 一般情報の編集コントロール
    /// </summary>
    public class SAEJ1939_TagMainInfoControl : TagMainInfoControl
    {
        /// <summary>
        /// List-type selector with three resource-loaded items; its SelectedIndex is read by
        /// UpdateTagList to choose between no filter, the TX filter and the RX filter.
        /// </summary>
        private System.Windows.Forms.ComboBox cbListType;
        private System.ComponentModel.Container components;

        #region コンストラクタ、初期化
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SAEJ1939_TagMainInfoControl()
        {
            // Builds the combo box and wires its SelectedIndexChanged to
            // ListType_SelectedIndexChanged, so each change of list type rebuilds the tag list.
            InitializeComponent();
        }

        /// <summary>
        /// アンマネージリソースの解放
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit Dispose, not from a finalizer;
            // the base class is disposed in both cases.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Designer で生成されるコード
		
        /// <summary>
        /// Designer サポートに必要なメソッドです。 
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SAEJ1939_TagMainInfoControl));
            this.cbListType = new System.Windows.Forms.ComboBox();
            this._TagDataNamePanel.SuspendLayout();
            this._ButtonSetPanel.SuspendLayout();
            this._MainListGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // _TagDataName
            // 
            resources.ApplyResources(this._TagDataName, "_TagDataName");
            // 
            // _ExportSaveFileDialog
            // 
            this._ExportSaveFileDialog.DefaultExt = "csv";
            resources.ApplyResources(this._ExportSaveFileDialog, "_ExportSaveFileDialog");
            // 
            // _MainListGroup
            // 
            resources.ApplyResources(this._MainListGroup, "_MainListGroup");
            // 
            // _FilterUsage
            // 
            resources.ApplyResources(this._FilterUsage, "_FilterUsage");
            // 
            // _FilterDataType
            // 
            resources.ApplyResources(this._FilterDataType, "_FilterDataType");
            // 
            // _FilterDataTypeTitle
            // 
            resources.ApplyResources(this._FilterDataTypeTitle, "_FilterDataTypeTitle");
            // 
            // _TagDataNameTitle
            // 
            resources.ApplyResources(this._TagDataNameTitle, "_TagDataNameTitle");
            // 
            // _UpdateButton
            // 
            resources.ApplyResources(this._UpdateButton, "_UpdateButton");
            // 
            // cbListType
            // 
            resources.ApplyResources(this.cbListType, "cbListType");
            this.cbListType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbListType.DropDownWidth = 344;
            this.cbListType.FormattingEnabled = true;
            this.cbListType.Items.AddRange(new object[] {
            resources.GetString("cbListType.Items"),
            resources.GetString("cbListType.Items1"),
            resources.GetString("cbListType.Items2")});
            this.cbListType.Name = "cbListType";
            this.cbListType.SelectedIndexChanged += new EventHandler(this.ListType_SelectedIndexChanged);
            // 
            // SAEJ1939_TagMainInfoControl
            // 
            this.Controls.Add(this.cbListType);
            this.Name = "SAEJ1939_TagMainInfoControl";
            this.Controls.SetChildIndex(this._TagDataNamePanel, 0);
            this.Controls.SetChildIndex(this._ButtonSetPanel, 0);
            this.Controls.SetChildIndex(this._MainListGroup, 0);
            this.Controls.SetChildIndex(this.cbListType, 0);
            this._TagDataNamePanel.ResumeLayout(false);
            this._TagDataNamePanel.PerformLayout();
            this._ButtonSetPanel.ResumeLayout(false);
            this._MainListGroup.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// コントロールの初期化
        /// </summary>
        /// <param name="dp">ドライバプロパティI/F</param>
        /// <param name="DrvTagData">タグ情報全体</param>
        /// <param name="File">編集対象ファイル</param>
        public override void Initialize(IDriverProperty dp, DriverTagData DrvTagData, TagFile File, UsingTagInfomation usingTagInfo)
        {
            // The base initialization must run first so that _TagListView exists before its
            // comparer is replaced.
            base.Initialize(dp, DrvTagData, File, usingTagInfo);

            // タグソート順
            this._TagListView.TagViewComparer = new BradeVel.BaseClasses.EditDriver.TagData.Control.VirtualMode.TreeListViewItemComparer[] {
				new BradeVel.BaseClasses.EditDriver.TagData.Control.VirtualMode.TreeListViewItemComparer(System.Windows.Forms.SortOrder.Ascending, 0)};
        }
        #endregion

        #region Virutal オーバーライド
        /// <summary>
        /// タグリストビューコントロールの生成
        /// </summary>
        /// <returns>タグリストビューコントロール</returns>
        protected override BradeVel.BaseClasses.EditDriver.TagData.Control.VirtualMode.TagListViewControl NewTagListViewControl()
        {
            // Factory hook called by the base class, so the base logic works with the
            // J1939-specific list view.
            return new SAEJ1939_TagListViewControl();
        }

        /// <summary>
        /// タグ編集フォームの生成
        /// </summary>
        /// <returns>タグ編集フォーム</returns>
        protected override EditTagForm NewEditTagForm()
        {
            // Factory hook that supplies the J1939 tag edit dialog used by the base EditTag and
            // AddTag logic.
            return new SAEJ1939_EditTagForm();
        }

        /// <summary>
        /// データ型編集フォームの取得
        /// </summary>
        /// <returns>データ型編集フォーム</returns>
        protected override EditDataTypeForm NewEditDataTypeForm()
        {
            // Factory hook that supplies the J1939 data-type edit dialog.
            return new SAEJ1939_EditDataTypeForm();
        }

        /// <summary>
        /// タグビュー用フィルタ配列を取得
        /// </summary>
        /// <returns>タグビュー用フィルタ配列</returns>
        protected override BradeVel.BaseClasses.EditDriver.TagData.Control.VirtualMode.ITreeListViewItemFilter[] GetTagViewFilters()
        {
            // Wraps the single filter returned by GetTagViewFilter in a one-element array, so
            // exactly one filter applies to the tag view.
            return new BradeVel.BaseClasses.EditDriver.TagData.Control.VirtualMode.ITreeListViewItemFilter[] {GetTagViewFilter()};
        }

        /// <summary>
        /// Runs the base enabling rules first, then overrides the list-type combo and the import
        /// and export buttons depending on the page the list view shows.
        /// </summary>
        protected override void UpdateButtonEnabled()
        {
            base.UpdateButtonEnabled();;
            // The current page decides whether the list-type combo makes sense: it applies only on
            // the Scope page.
            BradeVel.BaseClasses.EditDriver.TagData.Control.VirtualMode.TAGLISTVIEW_PAGE_INFO.KIND kind = this._TagListView.GetCurrentPage();
            if (kind == BradeVel.BaseClasses.EditDriver.TagData.Control.VirtualMode.TAGLISTVIEW_PAGE_INFO.KIND.Scope)
            {
                this.cbListType.Enabled = true;

                if (cbListType.SelectedIndex < 0)
                {
                    // Setting the index from -1 to 0 raises SelectedIndexChanged, which rebuilds
                    // the tag list with no TX or RX filter.
                    cbListType.SelectedIndex = 0;
                }
                // On the Scope page, import and export are switched off regardless of what the
                // base class decided.
                this._ImportButton.Enabled = false;
                this._ExportButton.Enabled = false;
            }
            else
            {
                // On any other page the combo is disabled but keeps its last index, so
                // UpdateTagList still applies that filter.
                this.cbListType.Enabled = false;
                this._ImportButton.Enabled = true;
                this._ExportButton.Enabled = true;
            }

        }

        /// <summary>
        /// タグ追加
        /// </summary>
        protected override bool AddTag()
        {
            // The data-type list and filter are rebuilt only when the base operation reports
            // success; a cancelled or failed add leaves them unchanged.
            bool result = base.AddTag();
            if (result)
            {
                this.UpdateDataTypeList();
            }
            return result;
        }
        /// <summary>
        /// 編集ボタンクリック後のの処理
        /// </summary>
        protected override bool EditTag()
        {
            // As with AddTag, a successful edit may change struct data types, so the data-type
            // view and filter are rebuilt.
            bool result = base.EditTag();
            if (result)
            {
                this.UpdateDataTypeList();
            }
            return result;
        }

        /// <summary>
        /// 削除ボタンクリック後のの処理
        /// </summary>
        protected override bool DeleteTag()
        {
            // After a successful delete, linked data types may have been removed, so the data-type
            // view and filter are rebuilt.
            bool result = base.DeleteTag();
            if (result)
            {
                this.UpdateDataTypeList();
            }
            return result;
        }

        /// <summary>
        /// タグ情報削除
        /// </summary>
        /// <param name="tagInfo">タグ情報</param>
        /// <returns></returns>
        protected override bool DeleteTagInfo(TagInfo tagInfo)
        {
            bool result = false;
            // Removal from the file happens only for a SAEJ1939_TagFile, through a method that
            // also handles linked data types; for any other file type the result stays false.
            SAEJ1939_TagFile MyTagFile = this._TagFile as SAEJ1939_TagFile;
            if (MyTagFile != null)
            {
                result = MyTagFile.RemoveTagInfoIncludeLinkageDataType(tagInfo);
            }
            // The tag is removed from the list view even when the file removal failed or was
            // skipped, so view and file can disagree in that case.
            this._TagListView.RemoveTagInfo(tagInfo);
            return result;
        }
        /// <summary>
        /// タグインポートフォームの取得
        /// </summary>
        /// <returns></returns>
        protected override TagImportForm NewTagImportForm()
        {
            // Factory hook that supplies the J1939 import dialog used by the base import logic.
            return new SAEJ1939_TagImportForm();
        }
        /// <summary>
        /// データ型フィルタ用選択情報更新
        /// </summary>
        protected override void UpdateDataTypeFilter()
        {
            // Remembers the selected filter text before the items are replaced, because clearing
            // the items drops the selection.
            string Select = this._FilterDataType.SelectedItem as string;

            //ユーザ定義のデータ型一覧再生成
            this.UpdateUserDataTypeItem();

            //ユーザー使用タグ定義用データ型一覧ソート
            this._UserDataTypelist.Sort();

            //ユーザー使用タグ定義用データ型一覧からフィルタコンボボックスに
            //表示する配列を生成
            string[] items = (string[])this._UserDataTypelist.ToArray(typeof(string));
            // The combo is always refilled with at least the "all" entry from
            // UpdateUserDataTypeItem, so index 0 is always valid below.
            this._FilterDataType.Items.Clear();
            this._FilterDataType.Items.AddRange(items);

            //既に選択アイテムがあるかどうかをチェックして
            //あれば再選択、無ければ一番最初を選択
            if (Select != null)
            {
                // If the previous text is no longer present, selection falls back to index 0.
                int selectidx = 0;
                // True only when the previous text is found again; only then is the handler
                // detached, so re-selecting the same entry does not fire
                // FilterDataTypeSelectedIndexChanged, while a fallback to index 0 does.
                bool trgriseselchg = false;
                for (int i = 0; i < this._FilterDataType.Items.Count; i++)
                {
                    if (Select.CompareTo(this._FilterDataType.Items[i] as string) == 0)
                    {
                        selectidx = i;
                        trgriseselchg = true;
                        break;
                    }
                }
                try
                {
                    if (trgriseselchg)
                    {
                        // Detached before the index is set and reattached in the finally block, so
                        // the handler is restored even if setting the index throws.
                        this._FilterDataType.SelectedIndexChanged -= new System.EventHandler(this.FilterDataTypeSelectedIndexChanged);
                    }
                    this._FilterDataType.SelectedIndex = selectidx;
                }
                finally
                {
                    if (trgriseselchg)
                    {
                        this._FilterDataType.SelectedIndexChanged += new System.EventHandler(this.FilterDataTypeSelectedIndexChanged);
                    }
                }
            }
            else
            {
                // No previous selection, for example on the first fill: index 0 is selected with
                // the handler attached, so the filter change is processed.
                this._FilterDataType.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// ユーザー使用タグ定義用データ型一覧の更新
        /// </summary>
        protected override void UpdateUserDataTypeItem()
        {
            // The list is rebuilt from scratch: the localized "all" entry comes first, followed by
            // the name of each STRUCT data type, with duplicate names added once.
            this._UserDataTypelist.Clear();
            this._UserDataTypelist.Add(TagDef.GetString("FILTER_USAGE_ALL"));
            foreach (TagDataType _type in this._TagFile.DataTypes)
            {
                if ((uint)DATA_TYPE.STRUCT == _type.Type)
                {
                    if (!this._UserDataTypelist.Contains(((BaseNameTagData)_type).Name))
                    {
                        this._UserDataTypelist.Add(((BaseNameTagData)_type).Name);
                    }
                }
            }
        }
        /// <summary>
        /// データ型リスト更新
        /// </summary>
        protected override void UpdateDataTypeList()
        {
            // Clears the view's data types, then adds every STRUCT type except the one named
            // INTERNAL_REG; each gets GetDataTypeInfo as its callback for detail information.
            this._TagListView.ClearDataTypeInfo();
            BradeVel.BaseClasses.EditDriver.TagData.Control.VirtualMode.TagListViewControl.DelegateGetDataTypeInfo DataTypeInfoCallback = new BradeVel.BaseClasses.EditDriver.TagData.Control.VirtualMode.TagListViewControl.DelegateGetDataTypeInfo(this.GetDataTypeInfo);
            foreach (TagDataType type in this._TagFile.DataTypes)
            {
                if ((uint)DATA_TYPE.STRUCT == type.Type
                    && ((BaseNameTagData)type).Name != "INTERNAL_REG")
                {
                    // The view is refreshed once after the loop through UpdateDataTypeView instead
                    // of once per added type.
                    this._TagListView.AddDataTypeInfo(type, DataTypeInfoCallback, false);
                }
            }
            this._TagListView.UpdateDataTypeView();
            // The filter combo is refreshed after the view, so any add, edit or delete that calls
            // this method also updates the filter choices.
            this.UpdateDataTypeFilter();
        }

        /// <summary>
        /// タグリスト更新
        /// </summary>
        protected override void UpdateTagList()
        {
            // The list is rebuilt in two passes: tags are first filtered into TagList, then each
            // survivor is added with its address information.
            this._TagListView.ClearTagInfo();

            ArrayList TagList = new ArrayList();

            foreach (TagInfo tagInfo in _TagFile.TagUdefType)
            {
                // Index 1 keeps only tags that GetTXList accepts; index 2, below, keeps only tags
                // that GetRXList accepts. Index 0 or -1 keeps all tags.
                if ((1 == this.cbListType.SelectedIndex) && !SAEJ1939_TAG_Def.GetTXList(tagInfo))
                {
                    continue;
                }
                if ((2 == this.cbListType.SelectedIndex) && !SAEJ1939_TAG_Def.GetRXList(tagInfo))
                {
                    continue;
                }

                //システムタグ対応で
                //999で始まるタグ名のものは表示させない
                if (((BaseNameTagData)tagInfo).Name.StartsWith("999", StringComparison.Ordinal))
                {
                    // Tags whose names begin with "999" are hidden whatever the list type; the
                    // comparison is ordinal, so culture does not affect the prefix match.
                    continue;
                }
                TagList.Add(tagInfo);
            }
            object AddInfo;
            foreach (TagInfo tagInfo in TagList)
            {
                // The file supplies the address info for each tag, and AddressInfoToTagView turns
                // it into the column text shown in the view.
                AddInfo = _TagFile.GetAddressInfo(tagInfo);
                this._TagListView.AddTagInfo(tagInfo, this.AddressInfoToTagView(tagInfo, AddInfo), false);
            }
            // A single refresh after all additions.
            this._TagListView.UpdateTagView();
        }

        /// <summary>
        /// 外部機器タグリストソート処理
        /// </summary>
        /// <param name="e">ソートイベントパラメータ</param>
        /// <param name="comp">比較オブジェクト</param>
        protected override void SortTagList(ColumnClickEventArgs e, BradeVel.BaseClasses.EditDriver.TagData.Control.VirtualMode.ITreeListViewItemComparer[] comp)
        {
            // Sort key slot 0 is set to the clicked column for any column; the view is then
            // redrawn.
            base.ChangeSortOrder(0, e.Column, comp);

            this._TagListView.UpdateTagView();
        }

        /// <summary>
        /// データ型リストソート
        /// </summary>
        /// <param name="e">ソートイベントパラメータ</param>
        /// <param name="comp">比較オブジェクト</param>
        protected override void SortDataTypeList(ColumnClickEventArgs e, BradeVel.BaseClasses.EditDriver.TagData.Control.VirtualMode.ITreeListViewItemComparer[] comp)
        {
            //名前、サイズ、コメントのカラム
            if ((e.Column == 0) || (e.Column == 1) || (e.Column == 2))
            {
                // Only the name, size and comment columns sort; clicks on any other column are
                // ignored and the view is not refreshed.
                base.ChangeSortOrder(0, e.Column, comp);
                this._TagListView.UpdateDataTypeView();
            }
        }
        /// <summary>
        /// スコープ追加
        /// </summary>
        protected override bool AddScope()
        {
            // Always returns false without doing anything.
            return false;
        }

        /// <summary>
        /// スコープ編集
        /// </summary>
        protected override bool EditScope()
        {
            // Always returns false without doing anything.
            return false;
        }

        /// <summary>
        /// スコープ削除
        /// </summary>
        protected override bool DeleteScope()
        {
            // Always returns false without doing anything.
            return false;
        }

        #region イベントハンドラ

        /// <summary>
        /// リスト種別確定処理
        /// </summary>
        private void ListType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Any change of list type, including the forced index 0 in UpdateButtonEnabled,
            // rebuilds the tag list.
            this.UpdateTagList();
        }
        #endregion

        #endregion Virutal オーバーライド

        #region < 定数定義 >

        /// <summary>
        /// 独自タグファイル形式の出力ファイルフィルターのインデックス
        /// </summary>
        protected override int GetProEXFormatExportFilterIndex
        {
            // The export dialog filter at index 2 is the common format; FillExtention compares the
            // chosen filter index against this value.
            get { return 2; }
        }
        /// <summary>
        /// ベンダー形式のファイル拡張子を付
        /// </summary>
        /// <param name="exportFileInfo">エクスポートファイル情報</param>
        /// <returns>エクスポートファイル情報が更新されたかどうか</returns>
        protected override bool FillExtention(ref ExportFileInfo exportFileInfo)
        {
            // Chooses the expected extension: the common one for filter index 2 and the J1939 one
            // for any other filter. If the path's lower-cased extension differs, the expected
            // extension is appended (for example "tags.txt" becomes "tags.txt" followed by the
            // J1939 extension), the export info is rebuilt with the same filter index, and true is
            // returned.
            bool isUpdated = false;
            string FilePath = exportFileInfo.FilePath;
            string FileExtension = Path.GetExtension(exportFileInfo.FilePath).ToLower();
            string DefaultExtension = ImportExportFileInfoBase.COMMON_FILE_EXTENSION;

            // 独自形式のフィルター以外が選択された場合
            if (exportFileInfo.FilterIndex != this.GetProEXFormatExportFilterIndex)
            {
                DefaultExtension = this.GetVenderExportFileExtension(exportFileInfo);
            }

            // ファイル拡張子を付加するかの判定をする。
            if (DefaultExtension != FileExtension)
            {
                FilePath += DefaultExtension;
                // ExportFileInfo is passed by ref, so the caller receives the new instance built
                // around the extended path.
                exportFileInfo = this.CreateExportFileInfo(FilePath, exportFileInfo.FilterIndex);
                isUpdated = true;
            }

            return isUpdated;
        }

        /// <summary>
        /// ベンダー独自形式のエクスポート時の拡張子を取得する。
        /// </summary>
        /// <param name="exportFileInfo">エクスポートファイル情報</param>
        /// <returns></returns>
        protected override string GetVenderExportFileExtension(ExportFileInfo exportFileInfo)
        {
            // The same extension is returned whatever exportFileInfo contains.
            string DefaultExtension = SAEJ1939_TAG_Def.SAEJ1939_FILE_EXTENSION;

            return DefaultExtension;
        }

        /// <summary>
        /// ベンダー独自形式のファイルにエクスポートする
        /// </summary>
        /// <param name="exportFileInfo">エクスポートファイル情報</param>
        /// <param name="DriverInfo">エクスポート ドライバ情報</param>
        /// <param name="tag">エクスポート タグファイル</param>
        /// <param name="errMsg">エラーメッセージ</param>
        protected override uint ExportVender(ExportFileInfo exportFileInfo, ExportDriverInfo DriverInfo, TagFile tag, out string errMsg)
        {
            //変数初期化
            errMsg = string.Empty;
            // The result starts as success and is replaced either by ExportUserDefinedPGNs or by
            // the error mapping in the catch block.
            uint ret = (uint)GlobalDef.RESULT.SUCCESS;
            StreamWriter sw = null;
            // Set to true only after the file is opened, so GetErrorInfoInIO can tell a failure to
            // create the file from a failure while writing.
            bool IO_Flg = false;

            try
            {
                //ファイル生成
                sw = new StreamWriter(exportFileInfo.FilePath, false, Encoding.UTF8);
                IO_Flg = true; //I/Oエラー判定用フラグをOn

                //CSVファイル書き込み実行
                ret = this.ExportUserDefinedPGNs(sw, (SAEJ1939_TagFile)tag);

                sw.Flush();
            }
            catch (Exception ex)
            {
                // Every exception is turned into a result code and a message instead of being
                // passed to the caller.
                TagDef.GetErrorInfoInIO(ex, IO_Flg, out ret, out errMsg);
            }
            finally
            {
                // Errors from Close are swallowed, so an error reported from the try block is not
                // replaced by one raised while closing.
                try
                {
                    if (sw != null)
                    {
                        sw.Close();
                    }
                }
                catch { }
            }

            return ret;
        }

        /// <summary>
        /// Writes a tab-separated header row, then, for each STRUCT data type other than
        /// INTERNAL_REG that has at least one member, one row per member from index 1 onward.
        /// Member 0 supplies only the group label and the data length. A struct whose only member
        /// is member 0 gets a single row with the SPN columns blank, and structs without members
        /// write nothing. The method always returns 0.
        /// </summary>
        public uint ExportUserDefinedPGNs(StreamWriter CSVWriter, SAEJ1939_TagFile SAEJ1939TagFile)
        {
            string delimiter = "\t";
            // The array is used first as the header and then reused as the row buffer; columns 0
            // to 6 are set once per struct and repeated on each of its SPN rows.
            string[] columnArray = new string[]
            {
                "PGN",
                "Acronym",
                "Parameter Group Label",
                "PGN Data Length",
                "Default Priority",
                "Transmission Rate",
                "Support",
                "SPN",
                "SPN Name",
                "SPN Length",
                "SPN Size",
                "SPN Position in PGN",
                "Offset",
                "Resolution",
                "Data Range"
            };
            string line = "";

            uint ret = 0u;

            //CSVファイルヘッダー生成・出力
            line = string.Join(delimiter, columnArray);
            CSVWriter.WriteLine(line);

            foreach(BradeVel.BaseClasses.EditDriver.TagData.TagDataType parentTag in SAEJ1939TagFile.DataTypes)
            {
                if((uint) DATA_TYPE.STRUCT == parentTag.Type && ((BaseNameTagData)parentTag).Name != "INTERNAL_REG" && parentTag.MemberList.Count > 0)
                {
                    // The PGN is the value of Info above bit 14, and the priority is the three
                    // bits starting at bit 1. For example, Info 983046 gives PGN 983046 >> 14 = 60
                    // and priority (6 >> 1) & 7 = 3.
                    uint PGN = parentTag.Info >> 14;
                    string acronym = ((BaseNameTagData)parentTag).Name; //SAEJ1939 does not seem to have a 10-character limit
                    string parameterGroupLabel = ((TagInfo)parentTag.MemberList[0]).GetCommentFlag() ? ((TagInfo)parentTag.MemberList[0]).Comment : "";   //SAEJ1939 does not seem to have a 63-character limit
                    uint defaultPriority = parentTag.Info >> 1 & 0x07;
                    // The data length is the array length of member 0's type; if that type cannot
                    // be resolved as an array, the column shows 0.
                    int arrayLength = GetArrayLength((TagInfo)parentTag.MemberList[0], SAEJ1939TagFile);

                    columnArray[0] = PGN.ToString();
                    columnArray[1] = acronym;
                    columnArray[2] = parameterGroupLabel;
                    columnArray[3] = arrayLength.ToString();
                    columnArray[4] = defaultPriority.ToString();    //0-7
                    // The transmission rate and support columns are written as the fixed values
                    // "1" and "YES" for every group.
                    columnArray[5] = "1";
                    columnArray[6] = "YES";  //YES or NO

                    if (parentTag.MemberList.Count > 1)
                    {
                        for (int i = 1; i < parentTag.MemberList.Count; i++)
                        {
                            TagInfo memberTag = (TagInfo)parentTag.MemberList[i];
                            columnArray[7] = ((BaseNameTagData)memberTag).Name;
                            columnArray[8] = memberTag.GetCommentFlag() ? memberTag.Comment : "";   //SPNName Comment
                            // The SPN bit length is written as bytes when it is a multiple of 8
                            // and as bits otherwise: 16 becomes "2 bytes" and 12 becomes "12
                            // bits".
                            ushort SPNLength = SAEJ1939_TAG_Def.GetSPNLength(memberTag);  //Bit length of SPN
                            if (SPNLength % 8 == 0)
                            {
                                // Display in bytes only when it is a multiple of 8;
                                ushort SPNLengthInByte = (ushort)(SPNLength / 8);
                                columnArray[9] = SPNLengthInByte.ToString() + " bytes";
                            }
                            else
                            {
                                columnArray[9] = SPNLength.ToString() + " bits";
                            }
                            columnArray[10] = memberTag.TypeName.StartsWith("STRING(") ? "STRING" : memberTag.TypeName;   // the importer sizes STRING(n) from the SPN length
                            uint offset = SAEJ1939_TAG_Def.GetOffset(memberTag);
                            // The 0-based bit offset becomes a 1-based "byte.bit" position: offset
                            // 13 gives (13 >> 3) + 1 = 2 and (13 & 7) + 1 = 6, written as "2.6".
                            columnArray[11] = ((offset >> 3) + 1).ToString() + "." + ((offset & 7) + 1).ToString();    //Position of SPN in PGN(Start byte.Start bit).Since the return value is 0-base, its type is adjusted to 1-base.
                            // Conversion settings are looked up by a key built from the PGN and
                            // the SPN name, for example "60.EngineSpeed".
                            string spn_key = PGN.ToString() + '.' + ((BaseNameTagData)memberTag).Name;
                            if (SAEJ1939TagFile._ConversionData.ContainsKey(spn_key))
                            {
                                ConversionInfo conv = (ConversionInfo)SAEJ1939TagFile._ConversionData[spn_key];
                                // FloatType decides whether the float or the other set of offset,
                                // scaling and range fields is written; the range is written as
                                // "min to max".
                                if (conv.FloatType)
                                {
                                    columnArray[12] = conv.OffsetF.ToString(); //Offset
                                    columnArray[13] = conv.ScalingF.ToString();    //Resolution
                                    columnArray[14] = conv.RangeMinF.ToString() + " to " + conv.RangeMaxF.ToString();  //Data Range
                                }
                                else
                                {
                                    columnArray[12] = conv.OffsetB.ToString(); //Offset
                                    columnArray[13] = conv.ScalingB.ToString();    //Resolution
                                    columnArray[14] = conv.RangeMinB.ToString() + " to " + conv.RangeMaxB.ToString();  //Data Range
                                }
                            }
                            else
                            {
                                // Without conversion data the SPN is written with offset 0,
                                // resolution 1 and data range "0".
                                columnArray[12] = "0";
                                columnArray[13] = "1";
                                columnArray[14] = "0";

                            }
                            line = string.Join(delimiter, columnArray);
                            CSVWriter.WriteLine(line);
                        }
                    }
                    else
                    {
                        // Clears the SPN columns that may still hold values from an earlier
                        // struct's row, so the single row for this group carries no stale SPN
                        // data.
                        columnArray[7] = "";
                        columnArray[8] = "";
                        columnArray[9] = "";
                        columnArray[10] = "";
                        columnArray[11] = "";
                        columnArray[12] = "";
                        columnArray[13] = "";
                        columnArray[14] = "";
                        line = string.Join(delimiter, columnArray);
                        CSVWriter.WriteLine(line);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Resolves the member's type by name, takes its first array dimension and returns
        /// UpperBound + 1; an upper bound of 7 gives a length of 8.
        /// </summary>
        private int GetArrayLength(TagInfo ArrayMember, SAEJ1939_TagFile SAEJ1939TagFile)
        {
            try
            {
                TagDataType myArrayType = SAEJ1939TagFile.GetDataType(ArrayMember.TypeName);
                ArrayInfo myArrayInfo = (ArrayInfo) myArrayType.SubInfo;
                ArrayInfo.DimensionInfo myDimentionInfo = (ArrayInfo.DimensionInfo)myArrayInfo.DimensionList[0];
                return myDimentionInfo.UpperBound + 1;
            }
            catch
            {
                // Any failure returns 0: an unresolved type, a SubInfo that is not an ArrayInfo,
                // or an empty dimension list.
                return 0; // エラー時は「0」で
            }
        }
        #endregion < 定数定義 >
    }
}
