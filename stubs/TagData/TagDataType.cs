// Stand-in for the host editor's base library (BradeVel.BaseClasses.EditDriver): not the host's code.
using System;
using System.Collections;
using System.Collections.Generic;
using BradeVel.BaseClasses.EditDriver.Def;

namespace BradeVel.BaseClasses.EditDriver.TagData
{
    /// <summary>
    /// A data type of a tag file. Type is its kind (STRING, ARRAY, STRUCTURE or a basic type code);
    /// the kind's details are in SubInfo, which the driver's factory hooks create.
    /// </summary>
    public class TagDataType : BaseNameTagData
    {
        public enum TypeID : uint
        {
            NONE = 0, BIN = 1, Bool = 2, BOOLEAN = 2, Byte = 3, INT8 = 3, UByte = 4, UINT8 = 4,
            Word = 5, INT16 = 5, UWord = 6, UINT16 = 6, Long = 7, INT32 = 7, ULong = 8, UINT32 = 8,
            Float = 9, REAL = 9, UByteArray = 10, UWordArray = 11, ULongArray = 12, BIT_STRING = 13,
            ArrayString = 14, UNKNOWN = 15,
            String = 27, STRING = 27, Array = 36, ARRAY = 36, Structure = 38, STRUCTURE = 38, STRUCT = 38,
        }

        public enum TYPE : uint
        {
            STRING = 27, ARRAY = 36, STRUCTURE = 38,
        }

        /// <summary>The basic types of the host's table: name, code and size in bits.</summary>
        internal static readonly object[][] BasicTypes = {
            new object[] { "BOOL", TypeID.Bool, 1u }, new object[] { "SINT", TypeID.Byte, 8u },
            new object[] { "BYTE", TypeID.UByte, 8u }, new object[] { "INT", TypeID.Word, 16u },
            new object[] { "WORD", TypeID.UWord, 16u }, new object[] { "DINT", TypeID.Long, 32u },
            new object[] { "DWORD", TypeID.ULong, 32u }, new object[] { "REAL", TypeID.Float, 32u },
            new object[] { "USINT", (TypeID)Def.TypeID.TID_USINT, 8u }, new object[] { "UINT", (TypeID)Def.TypeID.TID_UINT, 16u },
            new object[] { "UDINT", (TypeID)Def.TypeID.TID_UDINT, 32u }, new object[] { "TIME", (TypeID)Def.TypeID.TID_TIME, 32u },
            new object[] { "TIME_OF_DAY", (TypeID)Def.TypeID.TID_TIME_OF_DAY, 32u }, new object[] { "DATE", (TypeID)Def.TypeID.TID_DATE, 32u },
            new object[] { "DATE_AND_TIME", (TypeID)Def.TypeID.TID_DATE_AND_TIME, 64u }, new object[] { "LREAL", (TypeID)Def.TypeID.TID_LREAL, 64u },
            new object[] { "LINT", (TypeID)Def.TypeID.TID_LINT, 64u }, new object[] { "ULINT", (TypeID)Def.TypeID.TID_ULINT, 64u },
            new object[] { "LTIME", (TypeID)Def.TypeID.TID_LTIME, 64u }, new object[] { "LWORD", (TypeID)Def.TypeID.TID_LWORD, 64u },
            new object[] { "BOOL8", (TypeID)Def.TypeID.TID_BOOL8, 8u },
        };

        /// <summary>The kinds a user-defined type can have, by name.</summary>
        internal static readonly object[][] UserDefinedKinds = {
            new object[] { "STRING", TypeID.STRING }, new object[] { "ARRAY", TypeID.ARRAY },
            new object[] { "STRUCT", TypeID.STRUCTURE }, new object[] { "ENUM", (TypeID)Def.TypeID.TID_ENUM },
            new object[] { "POINTER", (TypeID)Def.TypeID.TID_POINTER }, new object[] { "ALIAS", (TypeID)Def.TypeID.TID_ALIAS },
            new object[] { "SUBRANGE", (TypeID)Def.TypeID.TID_SUBRANGE },
        };

        private readonly bool _UseUnicode;

        public TagDataType(bool UseUnicode)
        {
            _UseUnicode = UseUnicode;
        }

        public bool IsUseUnicodeString { get { return _UseUnicode; } }
        public uint Type { get; set; }
        public uint Info { get; set; }
        public uint DataSize { get; set; }
        public BaseSubDataType SubInfo { get; set; }

        /// <summary>Element type number of an array.</summary>
        public uint BaseType
        {
            get { ArrayInfo info = SubInfo as ArrayInfo; return info == null ? 0 : info.BaseType; }
        }

        /// <summary>Members of a structure; null for other kinds.</summary>
        public ArrayList MemberList
        {
            get { StructureInfo info = SubInfo as StructureInfo; return info == null ? null : info.MemberList; }
        }

        /// <summary>Code of a basic type name, or NONE.</summary>
        public static TypeID GetBaseDataTypeID(string name, bool IgnoreCase)
        {
            foreach (object[] row in BasicTypes)
            {
                if (string.Compare((string)row[0], name, IgnoreCase) == 0)
                    return (TypeID)row[1];
            }
            return TypeID.NONE;
        }

        /// <summary>Name of this type's kind.</summary>
        public string GetTypeName()
        {
            foreach (object[] row in UserDefinedKinds)
            {
                if ((uint)(TypeID)row[1] == Type)
                    return (string)row[0];
            }
            foreach (object[] row in BasicTypes)
            {
                if ((uint)(TypeID)row[1] == Type)
                    return (string)row[0];
            }
            return string.Empty;
        }

        public BaseSubDataType CreateSubInfo(TypeID kind)
        {
            switch (kind)
            {
                case TypeID.STRUCTURE: return NewStructureInfoHelper();
                case TypeID.ARRAY: return NewArrayInfoHelper();
                case (TypeID)Def.TypeID.TID_SUBRANGE: return NewSubRangeInfoHelper();
                default: return null;
            }
        }

        public virtual bool IsValidName(string strName, int MaxNameLength)
        {
            return !string.IsNullOrEmpty(strName) && strName.Length <= MaxNameLength;
        }

        public virtual uint GetMaxDataSize4String()
        {
            return 255 * 8;
        }

        public TagDataType Clone()
        {
            TagDataType copy = NewTagDataTypeHelper();
            copy.Name = Name;
            copy.Type = Type;
            copy.Info = Info;
            copy.DataSize = DataSize;
            copy.SubInfo = SubInfo == null ? null : SubInfo.Clone();
            return copy;
        }

        internal bool SupportsBasicDataType(string typename) { return IsSupportBasicDataType(typename); }
        internal bool SupportsUserDefinedBasementDataType(string typename) { return IsSupportUserDefinedBasementDataType(typename); }

        protected virtual bool IsSupportBasicDataType(string typename) { return true; }
        protected virtual bool IsSupportUserDefinedBasementDataType(string typename) { return true; }
        protected virtual BaseSubDataType NewSubRangeInfoHelper() { return new SubRangeInfo(_UseUnicode); }
        protected virtual BaseSubDataType NewStructureInfoHelper() { return new StructureInfo(_UseUnicode); }
        protected virtual BaseSubDataType NewArrayInfoHelper() { return new ArrayInfo(_UseUnicode); }
        protected virtual TagDataType NewTagDataTypeHelper() { return new TagDataType(_UseUnicode); }
    }

    /// <summary>Details of a user-defined type's kind.</summary>
    public class BaseSubDataType
    {
        private readonly bool _UseUnicode;

        public BaseSubDataType(bool UseUnicode)
        {
            _UseUnicode = UseUnicode;
        }

        public bool IsUseUnicodeString { get { return _UseUnicode; } }

        /// <summary>0 when valid, else an error code of TagDef.</summary>
        public virtual uint IsValid()
        {
            return 0;
        }

        public virtual BaseSubDataType Clone()
        {
            return (BaseSubDataType)MemberwiseClone();
        }
    }

    public class ArrayInfo : BaseSubDataType
    {
        public class DimensionInfo
        {
            public int LowerBound;
            public int UpperBound;
        }

        public ArrayInfo(bool UseUnicode) : base(UseUnicode)
        {
        }

        public uint BaseType { get; set; }
        public string BaseTypeName { get; set; } = string.Empty;
        public ArrayList DimensionList { get; private set; } = new ArrayList();

        protected virtual bool ChkDimInfoBound(DimensionInfo dinfo)
        {
            return true;
        }

        /// <summary>26 when a dimension is out of bounds or reversed, or the element type is unknown.</summary>
        public override uint IsValid()
        {
            if (BaseType == 0)
                return 26;
            foreach (DimensionInfo dim in DimensionList)
            {
                if (!ChkDimInfoBound(dim) || dim.LowerBound > dim.UpperBound)
                    return 26;
            }
            return 0;
        }

        public override BaseSubDataType Clone()
        {
            ArrayInfo copy = (ArrayInfo)base.Clone();
            copy.DimensionList = new ArrayList();
            foreach (DimensionInfo dim in DimensionList)
                copy.DimensionList.Add(new DimensionInfo { LowerBound = dim.LowerBound, UpperBound = dim.UpperBound });
            return copy;
        }
    }

    public class StructureInfo : BaseSubDataType
    {
        public StructureInfo(bool UseUnicode) : base(UseUnicode)
        {
        }

        public ArrayList MemberList { get; set; } = new ArrayList();
        public uint AdditionalInfo { get; set; }

        /// <summary>27 without members, 29 for a bad member name, 28 for a repeated one.</summary>
        public virtual uint IsValid(out TagInfo error_member)
        {
            error_member = null;
            if (MemberList.Count < 1)
                return 27;
            List<string> names = new List<string>();
            foreach (TagInfo member in MemberList)
            {
                error_member = member;
                if (!member.IsValidName(TagDef.TD_NAME_MAXANSILEN))
                    return 29;
                if (names.Contains(member.Name))
                    return 28;
                names.Add(member.Name);
            }
            error_member = null;
            return 0;
        }

        public override uint IsValid()
        {
            TagInfo member;
            return IsValid(out member);
        }

        public override BaseSubDataType Clone()
        {
            StructureInfo copy = (StructureInfo)base.Clone();
            copy.MemberList = new ArrayList();
            foreach (TagInfo member in MemberList)
                copy.MemberList.Add(member.Clone());
            return copy;
        }
    }

    public class SubRangeInfo : BaseSubDataType
    {
        public SubRangeInfo(bool UseUnicode) : base(UseUnicode)
        {
        }

        public Def.TypeID BaseType { get; set; }
        public decimal LowRange { get; set; }
        public decimal HighRange { get; set; }

        public virtual bool IsSupportSubrangeBaseDataType(Def.TypeID id)
        {
            switch (id)
            {
                case Def.TypeID.TID_SINT:
                case Def.TypeID.TID_INT:
                case Def.TypeID.TID_DINT:
                case Def.TypeID.TID_USINT:
                case Def.TypeID.TID_UINT:
                case Def.TypeID.TID_UDINT:
                    return true;
                default:
                    return false;
            }
        }

        public virtual bool GetRange(Def.TypeID id, out decimal MinLowRange, out decimal MaxHighRange)
        {
            MinLowRange = 0;
            MaxHighRange = 0;
            switch (id)
            {
                case Def.TypeID.TID_SINT: MinLowRange = sbyte.MinValue; MaxHighRange = sbyte.MaxValue; return true;
                case Def.TypeID.TID_INT: MinLowRange = short.MinValue; MaxHighRange = short.MaxValue; return true;
                case Def.TypeID.TID_DINT: MinLowRange = int.MinValue; MaxHighRange = int.MaxValue; return true;
                case Def.TypeID.TID_USINT: MaxHighRange = byte.MaxValue; return true;
                case Def.TypeID.TID_UINT: MaxHighRange = ushort.MaxValue; return true;
                case Def.TypeID.TID_UDINT: MaxHighRange = uint.MaxValue; return true;
                default: return false;
            }
        }

        /// <summary>26 when the base type has no range here or the bounds leave it.</summary>
        public override uint IsValid()
        {
            decimal min, max;
            if (!IsSupportSubrangeBaseDataType(BaseType) || !GetRange(BaseType, out min, out max))
                return 26;
            if (LowRange < min || HighRange > max || LowRange > HighRange)
                return 26;
            return 0;
        }
    }
}
