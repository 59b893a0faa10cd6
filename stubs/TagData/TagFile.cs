// Stand-in for the host editor's base library (BradeVel.BaseClasses.EditDriver): not the host's code.
using System.Collections;
using System.Collections.Generic;

namespace BradeVel.BaseClasses.EditDriver.TagData
{
    /// <summary>
    /// The tags and user-defined data types of one model. Basic types are numbered by the host's
    /// table; user-defined types are numbered 41 + their index in DataTypes.
    /// </summary>
    public class TagFile
    {
        public const uint USER_TYPE_BASE = 41;

        public enum TagFileResult : uint
        {
            TAG_ERROR_SUCCESS = 0, TAG_ERROR_UNKNOWN = 1, TAG_ERROR_ADD_ALREADYEXISTS = 2,
            TAG_ERROR_ADD_TAGNAME = 3, TAG_ERROR_ADD_SCOPE = 4, TAG_ERROR_DATATYPEINUSE = 8,
            TAG_ERROR_ADD_DATATYPENAME = 9, TAG_ERROR_ADD_DATATYPE = 11, TAG_ERROR_NOTFOUND = 12,
        }

        public enum OverWriteMode { ASK, OVERWRITE_ALL, SKIP_ALL }

        public enum ParseResult { PASS = 0, ERROR = -1 }

        protected bool _UseUnicode;

        public TagFile(bool UseUnicode)
        {
            _UseUnicode = UseUnicode;
            ScopeInfos.Add(new ScopeInfo(string.Empty));
        }

        public bool IsUseUnicodeString { get { return _UseUnicode; } }
        public string Name { get; set; } = string.Empty;
        public ushort Model { get; set; }
        public DriverTagData Parent { get; set; }
        public IDriverAPIs DriverAPIs { get; set; }
        public ArrayList DataTypes { get; private set; } = new ArrayList();
        public ArrayList TagUdefType { get; private set; } = new ArrayList();
        public ArrayList ScopeInfos { get; private set; } = new ArrayList();

        public virtual bool IsSuportScopeInfo { get { return true; } }

        public virtual TagInfo NewTagInfoHelper() { return new TagInfo(_UseUnicode); }
        public virtual TagDataType NewTagDataTypeHelper() { return new TagDataType(_UseUnicode); }

        #region Type table

        public bool IsBaseDataType(string name)
        {
            return TagDataType.GetBaseDataTypeID(name, false) != TagDataType.TypeID.NONE;
        }

        public bool IsBaseDataType(uint no)
        {
            return no != 0 && no < USER_TYPE_BASE;
        }

        /// <summary>Number of a type name; 0 for an unknown name.</summary>
        public uint GetDataTypeNo(string name)
        {
            uint no = (uint)TagDataType.GetBaseDataTypeID(name, false);
            if (no != 0)
                return no;
            for (int i = 0; i < DataTypes.Count; i++)
            {
                if (((TagDataType)DataTypes[i]).Name == name)
                    return USER_TYPE_BASE + (uint)i;
            }
            return 0;
        }

        public string GetDataTypeName(uint no)
        {
            if (no >= USER_TYPE_BASE)
                return no - USER_TYPE_BASE < DataTypes.Count ? ((TagDataType)DataTypes[(int)(no - USER_TYPE_BASE)]).Name : string.Empty;
            foreach (object[] row in TagDataType.BasicTypes)
            {
                if ((uint)(TagDataType.TypeID)row[1] == no)
                    return (string)row[0];
            }
            return string.Empty;
        }

        public TagDataType GetUserDefinedDataType(string name)
        {
            uint no = GetDataTypeNo(name);
            return no >= USER_TYPE_BASE ? (TagDataType)DataTypes[(int)(no - USER_TYPE_BASE)] : null;
        }

        /// <summary>A user-defined type, or a basic type as a TagDataType of its code; null when unknown.</summary>
        public TagDataType GetDataType(string name)
        {
            TagDataType type = GetUserDefinedDataType(name);
            if (type == null && IsBaseDataType(name))
            {
                type = NewTagDataTypeHelper();
                type.Name = name;
                type.Type = GetDataTypeNo(name);
            }
            return type;
        }

        public bool ContainsDataType(string name)
        {
            return GetUserDefinedDataType(name) != null;
        }

        /// <summary>Basic type codes that the driver's type helper supports.</summary>
        public List<TagDataType.TypeID> GetSupportedBasicDataTypeIDs()
        {
            TagDataType helper = NewTagDataTypeHelper();
            List<TagDataType.TypeID> ids = new List<TagDataType.TypeID>();
            foreach (object[] row in TagDataType.BasicTypes)
            {
                if (helper.SupportsBasicDataType((string)row[0]))
                    ids.Add((TagDataType.TypeID)row[1]);
            }
            return ids;
        }

        /// <summary>Kinds of user-defined types that the driver's type helper supports.</summary>
        public List<TagDataType.TypeID> GetSupportedUserDefinedBasementTypeIDs()
        {
            TagDataType helper = NewTagDataTypeHelper();
            List<TagDataType.TypeID> ids = new List<TagDataType.TypeID>();
            foreach (object[] row in TagDataType.UserDefinedKinds)
            {
                if (helper.SupportsUserDefinedBasementDataType((string)row[0]))
                    ids.Add((TagDataType.TypeID)row[1]);
            }
            return ids;
        }

        #endregion

        #region Data types

        public virtual uint IsValidDataType(TagDataType DataType, bool OverWrite)
        {
            if (DataType == null)
                return (uint)TagFileResult.TAG_ERROR_UNKNOWN;
            if (!DataType.IsValidName(DataType.Name, TagDef.TD_NAME_MAXANSILEN))
                return (uint)TagFileResult.TAG_ERROR_ADD_DATATYPENAME;
            if (IsBaseDataType(DataType.Name) || (!OverWrite && ContainsDataType(DataType.Name)))
                return (uint)TagFileResult.TAG_ERROR_ADD_ALREADYEXISTS;
            if (!GetSupportedUserDefinedBasementTypeIDs().Contains((TagDataType.TypeID)DataType.Type))
                return (uint)TagFileResult.TAG_ERROR_ADD_DATATYPE;

            StructureInfo structure = DataType.SubInfo as StructureInfo;
            if (structure != null)
            {
                TagInfo error_member;
                uint result = structure.IsValid(out error_member);
                if (result != 0)
                    return result;
                foreach (TagInfo member in structure.MemberList)
                {
                    if (GetDataTypeNo(member.TypeName) == 0)
                        return (uint)TagFileResult.TAG_ERROR_ADD_DATATYPE;
                }
                return 0;
            }
            return DataType.SubInfo == null ? 0 : DataType.SubInfo.IsValid();
        }

        /// <summary>Adds a type, or replaces the one of its name (keeping its number) when OverWrite is set.</summary>
        public virtual uint AddTagDataType(TagDataType DataType, ArrayList AddrList, bool OverWrite)
        {
            uint result = IsValidDataType(DataType, OverWrite);
            if (result != 0)
                return result;
            uint no = GetDataTypeNo(DataType.Name);
            if (no >= USER_TYPE_BASE)
                DataTypes[(int)(no - USER_TYPE_BASE)] = DataType;
            else
                DataTypes.Add(DataType);
            return 0;
        }

        /// <summary>Removes a user-defined type; later types move down one number, and so do the tags, members and arrays that name them.</summary>
        public uint RemoveDataType(string name)
        {
            uint no = GetDataTypeNo(name);
            if (no < USER_TYPE_BASE)
                return (uint)TagFileResult.TAG_ERROR_NOTFOUND;
            DataTypes.RemoveAt((int)(no - USER_TYPE_BASE));

            foreach (TagInfo tag in TagUdefType)
            {
                if (tag.Type > no) tag.Type--;
            }
            foreach (TagDataType type in DataTypes)
            {
                if (type.MemberList != null)
                {
                    foreach (TagInfo member in type.MemberList)
                    {
                        if (member.Type > no) member.Type--;
                    }
                }
                ArrayInfo array = type.SubInfo as ArrayInfo;
                if (array != null && array.BaseType > no)
                    array.BaseType--;
            }
            return 0;
        }

        /// <summary>True when a tag, a structure member or an array names the type.</summary>
        public bool IsUsingDataType(string name)
        {
            foreach (TagInfo tag in TagUdefType)
            {
                if (tag.TypeName == name) return true;
            }
            foreach (TagDataType type in DataTypes)
            {
                if (type.MemberList != null)
                {
                    foreach (TagInfo member in type.MemberList)
                    {
                        if (member.TypeName == name) return true;
                    }
                }
                ArrayInfo array = type.SubInfo as ArrayInfo;
                if (array != null && array.BaseTypeName == name) return true;
            }
            return false;
        }

        /// <summary>Sets an array's element type number from its element type name.</summary>
        public bool SetBaseTypeID(TagDataType DataType)
        {
            ArrayInfo array = DataType.SubInfo as ArrayInfo;
            if (array == null)
                return true;
            array.BaseType = GetDataTypeNo(array.BaseTypeName);
            return array.BaseType != 0;
        }

        /// <summary>Sets each member's type number from its type name.</summary>
        public bool SetMemberTypeID(TagDataType DataType)
        {
            if (DataType.MemberList == null)
                return true;
            foreach (TagInfo member in DataType.MemberList)
            {
                member.Type = GetDataTypeNo(member.TypeName);
                if (member.Type == 0)
                    return false;
            }
            return true;
        }

        /// <summary>Imports types, one pass after another, until a pass adds nothing more.</summary>
        public void ImportDataType(ImportLog log, ArrayList DataTypeList, ArrayList AddrInfoList, OverWriteMode OverWrite)
        {
            ArrayList finished = new ArrayList();
            while (ImportDataTypeHelper(log, DataTypeList, finished, AddrInfoList, ref OverWrite) > 0)
            {
            }
        }

        protected virtual int ImportDataTypeHelper(ImportLog log, ArrayList DataTypeList, ArrayList FinishedList, ArrayList AddrInfoList, ref OverWriteMode OverWrite)
        {
            int before = FinishedList.Count;
            foreach (TagDataType type in DataTypeList)
            {
                if (FinishedList.Contains(type) || !SetBaseTypeID(type) || !SetMemberTypeID(type))
                    continue;
                uint result = AddTagDataType(type, GetAddressInfoList(type, AddrInfoList), OverWrite == OverWriteMode.OVERWRITE_ALL);
                FinishedList.Add(type);
                if (result == 0)
                    log[ImportLog.DataKind.DATATYPE].SuccessCount++;
                else
                    log.AddLog(ImportLog.DataKind.DATATYPE, LogList.LogKind.ERROR, type.Name, result);
            }
            return FinishedList.Count - before;
        }

        /// <summary>Whether the types that DataType's members name come before it in DataTypeList.</summary>
        protected virtual bool IsChildDataTypeAdded(ArrayList DataTypeList, TagDataType DataType)
        {
            return true;
        }

        #endregion

        #region Tags

        public virtual uint IsValidTagInfo(TagInfo info, bool OverWrite)
        {
            if (info == null)
                return (uint)TagFileResult.TAG_ERROR_UNKNOWN;
            if (!OverWrite && ContainsTagInfo(info.HashKey))
                return (uint)TagFileResult.TAG_ERROR_ADD_ALREADYEXISTS;
            if (!info.IsValidName(TagDef.TD_NAME_MAXANSILEN))
                return (uint)TagFileResult.TAG_ERROR_ADD_TAGNAME;
            if (info.ScopeIndex >= ScopeInfos.Count)
                return (uint)TagFileResult.TAG_ERROR_ADD_SCOPE;
            return 0;
        }

        /// <summary>Adds a tag of a known type, or replaces the one of its key when OverWrite is set.</summary>
        public uint AddTagInfo(TagInfo info, bool OverWrite)
        {
            uint result = IsValidTagInfo(info, OverWrite);
            if (result != 0)
                return result;
            info.Type = GetDataTypeNo(info.TypeName);
            if (info.Type == 0)
                return (uint)TagFileResult.TAG_ERROR_ADD_DATATYPE;
            TagInfo old = GetTagInfo(info.HashKey);
            if (old != null)
                TagUdefType[TagUdefType.IndexOf(old)] = info;
            else
                TagUdefType.Add(info);
            return 0;
        }

        public TagInfo GetTagInfo(string HashKey)
        {
            foreach (TagInfo tag in TagUdefType)
            {
                if (tag.HashKey == HashKey) return tag;
            }
            return null;
        }

        public bool ContainsTagInfo(string HashKey)
        {
            return GetTagInfo(HashKey) != null;
        }

        public bool RemoveTagInfo(string HashKey)
        {
            TagInfo tag = GetTagInfo(HashKey);
            if (tag == null)
                return false;
            TagUdefType.Remove(tag);
            return true;
        }

        public ScopeInfo GetScopeInfo(string name)
        {
            int index = GetScopeIndex(name);
            return index < 0 ? null : (ScopeInfo)ScopeInfos[index];
        }

        public int GetScopeIndex(string name)
        {
            for (int i = 0; i < ScopeInfos.Count; i++)
            {
                if (((ScopeInfo)ScopeInfos[i]).Name == name) return i;
            }
            return -1;
        }

        #endregion

        #region Addresses and download

        /// <summary>Address information of a tag. The driver's tags have no device addresses: null.</summary>
        public object GetAddressInfo(TagInfo info)
        {
            return null;
        }

        /// <summary>Address information of a type's members: none for the driver's tags.</summary>
        public ArrayList GetAddressInfoList(TagDataType DataType)
        {
            return new ArrayList();
        }

        public ArrayList GetAddressInfoList(TagDataType DataType, ArrayList AddrInfoList)
        {
            return new ArrayList();
        }

        /// <summary>Extra PLC information of the named tags; the host keeps none for tag files of its own.</summary>
        public virtual uint ObtainExtraTagPLCInfo(string[] AddressList, out byte[] Data)
        {
            Data = new byte[0];
            return 0;
        }

        /// <summary>Merges extra PLC information into the tags; answers how many tags changed, uint.MaxValue on failure.</summary>
        public virtual uint MergeExtraTagPLCInfo(string[] AddressList, byte[] Data)
        {
            return 0;
        }

        public bool HaveToUpdateTagData(uint MergeResult)
        {
            return MergeResult != 0 && MergeResult != uint.MaxValue;
        }

        #endregion
    }
}
