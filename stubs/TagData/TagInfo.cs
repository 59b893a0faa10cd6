// Stand-in for the host editor's base library (BradeVel.BaseClasses.EditDriver): not the host's code.
namespace BradeVel.BaseClasses.EditDriver.TagData
{
    /// <summary>
    /// A tag of a tag file, or a member of a structure type. Type is the number of its data type;
    /// Info1 and Info2 are free bits for the driver.
    /// </summary>
    public class TagInfo : BaseNameTagData
    {
        private const uint FLAG_COMMENT = 0x1, FLAG_USING = 0x2, FLAG_DISABLED = 0x4;

        private readonly bool _UseUnicode;
        private uint _Flags;

        public TagInfo(bool UseUnicode)
        {
            _UseUnicode = UseUnicode;
        }

        public bool IsUseUnicodeString { get { return _UseUnicode; } }
        public string TypeName { get; set; } = string.Empty;
        public uint Type { get; set; }
        public string Comment { get; set; } = string.Empty;
        public ushort ScopeIndex { get; set; }
        public string ScopeName { get; set; } = string.Empty;
        public uint Info1 { get; set; }
        public ushort Info2 { get; set; }

        /// <summary>Key of the tag in its tag file: the name, prefixed by the scope outside the global one.</summary>
        public string HashKey
        {
            get { return ScopeIndex == 0 ? Name : ScopeIndex + ":" + Name; }
        }

        public void SetInfo1(uint bits) { Info1 |= bits; }
        public void ResetInfo1(uint bits) { Info1 &= ~bits; }
        public bool GetInfo1(uint bits) { return (Info1 & bits) == bits; }
        public void SetInfo2(ushort bits) { Info2 |= bits; }
        public void ResetInfo2(ushort bits) { Info2 &= (ushort)~bits; }
        public bool GetInfo2(ushort bits) { return (Info2 & bits) == bits; }

        public void SetCommentFlag() { _Flags |= FLAG_COMMENT; }
        public bool GetCommentFlag() { return (_Flags & FLAG_COMMENT) != 0; }
        public void SetUsingFlag() { _Flags |= FLAG_USING; }
        public void ClearUsingFlag() { _Flags &= ~FLAG_USING; }
        public bool GetUsingFlag() { return (_Flags & FLAG_USING) != 0; }
        public virtual void SetDisabledFlag() { _Flags |= FLAG_DISABLED; }
        public virtual void ClearDisabledFlag() { _Flags &= ~FLAG_DISABLED; }
        public virtual bool GetDisabledFlag() { return (_Flags & FLAG_DISABLED) != 0; }

        public bool IsValidName(int MaxNameLength)
        {
            return IsValidName(Name, MaxNameLength);
        }

        public virtual bool IsValidName(string strName, int MaxNameLength)
        {
            return !string.IsNullOrEmpty(strName) && strName.Length <= MaxNameLength;
        }

        public TagInfo Clone()
        {
            TagInfo copy = NewTagInfoHelper();
            copy.Name = Name;
            copy.TypeName = TypeName;
            copy.Type = Type;
            copy.Comment = Comment;
            copy.ScopeIndex = ScopeIndex;
            copy.ScopeName = ScopeName;
            copy.Info1 = Info1;
            copy.Info2 = Info2;
            copy._Flags = _Flags;
            return copy;
        }

        protected virtual TagInfo NewTagInfoHelper()
        {
            return new TagInfo(_UseUnicode);
        }
    }
}
