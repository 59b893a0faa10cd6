/*
 * Describes how this driver's user data types are built and checked. The base class calls the
 * protected hooks here. Two switches decide which basic types and which user-defined forms
 * (string, array, structure) are allowed. The helper factories create the driver's own structure,
 * array, subrange, data type and tag objects. Every factory passes IsUseUnicodeString on, so
 * nested objects share the parent's string encoding.
 */
using BradeVel.BaseClasses.EditDriver.TagData;
using BradeVel.BaseClasses.EditDriver.Def;

namespace BradeVel.Drivers.SAEJ1939.TagData
{
    /// <summary>
    /// Data structure for Datatype
    /// </summary>
    public class SAEJ1939_TagDataType : TagDataType
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SAEJ1939_TagDataType(bool UseUnicode) : base(UseUnicode)
        {

        }

        /// <summary>
        /// Fixed upper size the driver reports for string data; every instance returns the same
        /// value.
        /// </summary>
        public override uint GetMaxDataSize4String()
        {
            return 14280;
        }

        /// <summary>
        /// Name유효성 검사 
        /// </summary>
        /// <param name="strName"></param>
        /// <param name="MaxNameLength"></param>
        /// <returns></returns>
        public override bool IsValidName(string strName, int MaxNameLength)
        {
            // The length limit is fixed at 255, so the MaxNameLength argument has no effect. The
            // check uses the data-type name category and this instance's Unicode setting.
            return SAEJ1939_TAG_Def.IsValidIECNames(strName, 255, SAEJ1939_TAG_Def.TagNameTypes.NAME_DATATYPE, IsUseUnicodeString);
        }

        /// <summary>
        /// User Defined BaseDataType 지원 여부 조사
        /// UserDefined 에 지원하는 BaseDataType인지 체크한다.
        /// </summary>
        /// <param name="typename"></param>
        /// <returns></returns>
        protected override bool IsSupportBasicDataType(string typename)
        {
            // Matches typename against the driver's type-name constants. Any name not listed here,
            // including STRING, ARRAY and STRUCT, returns false.
            switch (typename)
            {
                case SAEJ1939_TAG_Def.strTID_WORD:
                case SAEJ1939_TAG_Def.strTID_INT:
                case SAEJ1939_TAG_Def.strTID_DWORD:
                case SAEJ1939_TAG_Def.strTID_DINT:
                case SAEJ1939_TAG_Def.strTID_REAL:
                case SAEJ1939_TAG_Def.strTID_BYTE:
                case SAEJ1939_TAG_Def.strTID_SINT:
                case SAEJ1939_TAG_Def.strTID_USINT:
                case SAEJ1939_TAG_Def.strTID_UINT:
                case SAEJ1939_TAG_Def.strTID_UDINT:
                case SAEJ1939_TAG_Def.strTID_TIME:
                case SAEJ1939_TAG_Def.strTID_TIME_OF_DAY:
                case SAEJ1939_TAG_Def.strTID_DATE:
                case SAEJ1939_TAG_Def.strTID_DATE_AND_TIME:
                case SAEJ1939_TAG_Def.strTID_LREAL:
                case SAEJ1939_TAG_Def.strTID_BOOL1:
                case SAEJ1939_TAG_Def.strTID_BOOL8:
                case SAEJ1939_TAG_Def.strTID_LINT:
                case SAEJ1939_TAG_Def.strTID_ULINT:
                case SAEJ1939_TAG_Def.strTID_LTIME:
                case SAEJ1939_TAG_Def.strTID_LWORD:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// SubRange 클래스객체를 생성하여 반환한다.
        /// </summary>
        /// <returns></returns>
        protected override BaseSubDataType NewSubRangeInfoHelper()
        {
            // Factory hook used when the base class needs a subrange object. The allowed base
            // types and value limits come from SAEJ1939_SubRangeInfo.
            return (new SAEJ1939_SubRangeInfo(IsUseUnicodeString));
        }

        /// <summary>
        /// UserDefined 에 지원하는 BaseDataType인지 체크한다.
        /// </summary>
        /// <param name="typename"></param>
        /// <returns></returns>
        protected override bool IsSupportUserDefinedBasementDataType(string typename)
        {
            // Only STRING, ARRAY and STRUCT can form a user-defined type. ENUM, POINTER, ALIAS,
            // SUBRANGE and any other name fall through to false.
            switch (typename)
            {
                case SAEJ1939_TAG_Def.strTID_STRING:
                case SAEJ1939_TAG_Def.strTID_ARRAY:
                case SAEJ1939_TAG_Def.strTID_STRUCT:
                    return true;
                case SAEJ1939_TAG_Def.strTID_ENUM:
                case SAEJ1939_TAG_Def.strTID_POINTER:
                case SAEJ1939_TAG_Def.strTID_ALIAS:
                case SAEJ1939_TAG_Def.strTID_SUBRANGE:
                default:
                    return false;
            }
        }

        /// <summary>
        /// 내부 class인 StructureInfo인 객체를 생성한다.
        /// </summary>
        /// <returns></returns>
        protected override BaseSubDataType NewStructureInfoHelper()
        {
            // Returns the driver's structure class, which enforces the member count and unique,
            // valid member names.
            return (new SAEJ1939_StructureInfo(IsUseUnicodeString));
        }

        /// <summary>
        /// 내부 class인 ArrayInfo인 객체를 생성한다.
        /// </summary>
        /// <returns></returns>
        protected override BaseSubDataType NewArrayInfoHelper()
        {
            return (new SAEJ1939_ArrayInfo(IsUseUnicodeString));
        }

        /// <summary>
        /// 상속받은 class에서 다름 type의 class를 생성하는 경우가 있으므로
        /// Helper로 처리함
        /// </summary>
        /// <returns></returns>
        protected override TagDataType NewTagDataTypeHelper()
        {
            // Clones create this class rather than the base TagDataType, so copied types keep this
            // driver's rules.
            return (new SAEJ1939_TagDataType(IsUseUnicodeString));
        }

        /// <summary>
        /// 상속받은 class에서 다름 type의 class를 생성하는 경우가 있으므로
        /// Helper로 처리함
        /// </summary>
        /// <returns></returns>
        protected virtual TagInfo NewTagInfoHelper()
        {
            // Creates the driver's tag object with the same Unicode setting, matching
            // SAEJ1939_TagInfo's own clone helper.
            return (new SAEJ1939_TagInfo(IsUseUnicodeString));
        }
    }
}
