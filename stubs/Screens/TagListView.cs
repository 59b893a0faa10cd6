// Stand-in for the host editor's base library (BradeVel.BaseClasses.EditDriver): not the host's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BradeVel.BaseClasses.EditDriver.TagData.Control.VirtualMode
{
    public class TAGLISTVIEW_PAGE_INFO
    {
        // The tag page shows the tags of a scope, so it is also the Scope kind; SCOPE is the page of the scopes themselves.
        public enum KIND { TAG, Scope = TAG, DATATYPE, SCOPE, SRC_FILE }
    }

    public interface ITreeListViewItemComparer : IComparer<ListViewItem>
    {
        SortOrder Order { get; set; }
        int Column { get; set; }
    }

    /// <summary>Orders list rows by the text of one column.</summary>
    public class TreeListViewItemComparer : ITreeListViewItemComparer
    {
        public TreeListViewItemComparer(SortOrder order, int column)
        {
            Order = order;
            Column = column;
        }

        public SortOrder Order { get; set; }
        public int Column { get; set; }

        public int Compare(ListViewItem x, ListViewItem y)
        {
            string a = Column < x.SubItems.Count ? x.SubItems[Column].Text : string.Empty;
            string b = Column < y.SubItems.Count ? y.SubItems[Column].Text : string.Empty;
            int result = string.CompareOrdinal(a, b);
            return Order == SortOrder.Descending ? -result : result;
        }
    }

    public interface ITreeListViewItemFilter
    {
        bool IsShow(TagInfo tag);
    }

    /// <summary>
    /// Tabs of tags, data types (with their members under them) and scopes. Rows come from
    /// TagInfoToAdditionalViewItem, StructTypeToViewItem and StructMemberToViewItem.
    /// </summary>
    public class TagListViewControl : UserControl
    {
        public delegate object DelegateGetDataTypeInfo(TagDataType type);

        protected TabControl _TagListViewTab;
        protected TabPage _TagPage, _DataTypePage, _ScopePage;
        protected ListView _TagView, _DataTypeView;
        protected ColumnHeader _TagCHeaderInTag, _DataTypeCHeaderInTag, _DataTypeNameCHeaderInDT, _DataTypeCHeaderInDT;

        private readonly List<object[]> _Tags = new List<object[]>();
        private readonly List<TagDataType> _DataTypes = new List<TagDataType>();

        public TagListViewControl()
        {
            _TagListViewTab = new TabControl { Dock = DockStyle.Fill };
            _TagPage = new TabPage("Tag") { Name = "_TagPage" };
            _DataTypePage = new TabPage("Data type") { Name = "_DataTypePage" };
            _ScopePage = new TabPage("Scope") { Name = "_ScopePage" };
            _TagView = NewListView("_TagView");
            _DataTypeView = NewListView("_DataTypeView");
            _TagCHeaderInTag = new ColumnHeader { Text = "Tag", Width = 100 };
            _DataTypeCHeaderInTag = new ColumnHeader { Text = "Data type", Width = 100 };
            _DataTypeNameCHeaderInDT = new ColumnHeader { Text = "Name", Width = 100 };
            _DataTypeCHeaderInDT = new ColumnHeader { Text = "Type", Width = 80 };
            _TagView.Columns.AddRange(new[] { _TagCHeaderInTag, _DataTypeCHeaderInTag });
            _DataTypeView.Columns.AddRange(new[] { _DataTypeNameCHeaderInDT, _DataTypeCHeaderInDT });
            _TagPage.Controls.Add(_TagView);
            _DataTypePage.Controls.Add(_DataTypeView);
            _TagListViewTab.TabPages.AddRange(new[] { _TagPage, _DataTypePage, _ScopePage });
            _TagListViewTab.SelectedIndexChanged += delegate { OnSelectedPageChanged(EventArgs.Empty); };
            Controls.Add(_TagListViewTab);
            TagViewComparer = new ITreeListViewItemComparer[0];
            DataTypeViewComparer = new ITreeListViewItemComparer[0];
        }

        private static ListView NewListView(string name)
        {
            return new ListView { Name = name, View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        }

        public event EventHandler SelectedPageChanged;
        public ITreeListViewItemComparer[] TagViewComparer { get; set; }
        public ITreeListViewItemComparer[] DataTypeViewComparer { get; set; }
        public ITreeListViewItemFilter[] TagViewFilters { get; set; } = new ITreeListViewItemFilter[0];
        public ListView TagView { get { return _TagView; } }
        public ListView DataTypeView { get { return _DataTypeView; } }

        protected virtual void OnSelectedPageChanged(EventArgs e)
        {
            if (SelectedPageChanged != null) SelectedPageChanged(this, e);
        }

        public virtual void Initialize(IDriverAPIs DrvAPIs, ushort model)
        {
            Initialize(DrvAPIs, model, null, null);
        }

        public virtual void Initialize(IDriverAPIs DrvAPIs, ushort model, bool[] isCheckedView, bool[] isSelectFamilyItems)
        {
        }

        public TabPage GetTabPage(TAGLISTVIEW_PAGE_INFO.KIND kind)
        {
            switch (kind)
            {
                case TAGLISTVIEW_PAGE_INFO.KIND.TAG: return _TagPage;
                case TAGLISTVIEW_PAGE_INFO.KIND.DATATYPE: return _DataTypePage;
                case TAGLISTVIEW_PAGE_INFO.KIND.SCOPE: return _ScopePage;
                default: return null;
            }
        }

        public void RemovePage(TAGLISTVIEW_PAGE_INFO.KIND kind)
        {
            TabPage page = GetTabPage(kind);
            if (page != null)
                _TagListViewTab.TabPages.Remove(page);
        }

        public TAGLISTVIEW_PAGE_INFO.KIND GetCurrentPage()
        {
            TabPage page = _TagListViewTab.SelectedTab;
            if (page == _DataTypePage) return TAGLISTVIEW_PAGE_INFO.KIND.DATATYPE;
            if (page == _ScopePage) return TAGLISTVIEW_PAGE_INFO.KIND.SCOPE;
            return TAGLISTVIEW_PAGE_INFO.KIND.TAG;
        }

        /// <summary>The tag of the selected row, or null.</summary>
        public TagInfo SelectedTagInfo
        {
            get { return _TagView.SelectedItems.Count == 0 ? null : _TagView.SelectedItems[0].Tag as TagInfo; }
        }

        /// <summary>The data type of the selected row (or of the selected member's row), or null.</summary>
        public TagDataType SelectedDataType
        {
            get
            {
                if (_DataTypeView.SelectedItems.Count == 0) return null;
                ListViewItem item = _DataTypeView.SelectedItems[0];
                while (!(item.Tag is TagDataType) && item.Index > 0)
                    item = _DataTypeView.Items[item.Index - 1];
                return item.Tag as TagDataType;
            }
        }

        public void ClearTagInfo() { _Tags.Clear(); }
        public void AddTagInfo(TagInfo tagInfo, object addressInfo, bool update)
        {
            _Tags.Add(new object[] { tagInfo, addressInfo });
            if (update) UpdateTagView();
        }
        public void RemoveTagInfo(TagInfo tagInfo)
        {
            _Tags.RemoveAll(row => row[0] == tagInfo);
            UpdateTagView();
        }

        public void ClearDataTypeInfo() { _DataTypes.Clear(); }
        public void AddDataTypeInfo(TagDataType type, DelegateGetDataTypeInfo callback, bool update)
        {
            _DataTypes.Add(type);
            if (update) UpdateDataTypeView();
        }

        public void UpdateTagView()
        {
            List<ListViewItem> items = new List<ListViewItem>();
            foreach (object[] row in _Tags)
            {
                TagInfo tag = (TagInfo)row[0];
                if (Array.Exists(TagViewFilters, filter => !filter.IsShow(tag)))
                    continue;
                ListViewItem item = new ListViewItem(tag.Name) { Tag = tag };
                item.SubItems.Add(tag.TypeName);
                foreach (string text in TagInfoToAdditionalViewItem(tag, row[1]))
                    item.SubItems.Add(text);
                items.Add(item);
            }
            Sort(items, TagViewComparer);
            Fill(_TagView, items);
        }

        public void UpdateDataTypeView()
        {
            List<ListViewItem> types = new List<ListViewItem>();
            foreach (TagDataType type in _DataTypes)
                types.Add(new ListViewItem(type.MemberList != null ? StructTypeToViewItem(type) : new[] { type.Name, type.GetTypeName() }) { Tag = type });
            Sort(types, DataTypeViewComparer);
            List<ListViewItem> items = new List<ListViewItem>();
            foreach (ListViewItem item in types)
            {
                items.Add(item);
                TagDataType type = (TagDataType)item.Tag;
                if (type.MemberList == null) continue;
                foreach (TagInfo member in type.MemberList)
                {
                    string[] texts = StructMemberToViewItem(type, member);
                    texts[0] = "    " + texts[0];
                    items.Add(new ListViewItem(texts) { Tag = member });
                }
            }
            Fill(_DataTypeView, items);
        }

        private static void Sort(List<ListViewItem> items, ITreeListViewItemComparer[] comparers)
        {
            foreach (ITreeListViewItemComparer comparer in comparers)
                items.Sort(comparer);
        }

        private static void Fill(ListView view, List<ListViewItem> items)
        {
            view.BeginUpdate();
            view.Items.Clear();
            view.Items.AddRange(items.ToArray());
            view.EndUpdate();
        }

        protected virtual string[] TagInfoToAdditionalViewItem(TagInfo tagInfo, object addressInfo) { return new string[0]; }
        protected virtual string[] StructTypeToViewItem(TagDataType Info) { return new[] { Info.Name, Info.GetTypeName() }; }
        protected virtual string[] StructMemberToViewItem(TagDataType StructInfo, TagInfo Info) { return new[] { Info.Name, Info.TypeName }; }
    }
}
