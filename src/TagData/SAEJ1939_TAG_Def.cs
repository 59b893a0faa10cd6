/*
 * Holds the SAEJ1939 driver's constants and static helpers: host type-name strings, a localized
 * string lookup, and accessors that pack tag settings into bit fields of a TagInfo's Info1 and
 * Info2 words. Each Set/Get pair masks and shifts one field. The numeric setters OR new bits into
 * the word without clearing the field first, so they add to whatever the word already holds.
 * Boolean flags go through TagInfo's SetInfo/ResetInfo/GetInfo helpers. IsValidIECNames checks a
 * tag, data-type or scope name against length, leading-character, character-set and per-kind
 * character rules.
 */
using System;
using System.Text;
using BradeVel.BaseClasses.EditDriver.TagData;
using System.Text.RegularExpressions;
using System.Resources;
using System.Reflection;

namespace BradeVel.Drivers.SAEJ1939.TagData
{
    // SAEJ1939 Tag Definition
    public class SAEJ1939_TAG_Def
    {
        ////// Constants
        public static readonly string SAEJ1939_FILE_EXTENSION = ".csv";

        /// <summary>
        /// Maximum number of array dimensions; with 1, only single-dimension arrays fit.
        /// </summary>
        public const int MAX_ARRAY_DIM = 1;

        // Type names of the host's type table
        public const string strTID_WORD = "WORD";
        public const string strTID_INT = "INT";
        public const string strTID_DWORD = "DWORD";
        public const string strTID_DINT = "DINT";
        public const string strTID_REAL = "REAL";
        public const string strTID_BYTE = "BYTE";
        public const string strTID_SINT = "SINT";
        public const string strTID_USINT = "USINT";
        public const string strTID_UINT = "UINT";
        public const string strTID_UDINT = "UDINT";
        public const string strTID_TIME = "TIME";
        public const string strTID_TIME_OF_DAY = "TIME_OF_DAY";
        public const string strTID_DATE = "DATE";
        public const string strTID_DATE_AND_TIME = "DATE_AND_TIME";
        public const string strTID_LREAL = "LREAL";
        public const string strTID_LINT = "LINT";
        public const string strTID_ULINT = "ULINT";
        public const string strTID_LTIME = "LTIME";
        public const string strTID_LWORD = "LWORD";
        public const string strTID_STRING = "STRING";
        public const string strTID_ARRAY = "ARRAY";
        public const string strTID_STRUCT = "STRUCT";
        public const string strTID_ENUM = "ENUM";
        public const string strTID_POINTER = "POINTER";
        public const string strTID_ALIAS = "ALIAS";
        public const string strTID_SUBRANGE = "SUBRANGE";
        public const string strTID_BOOL1 = "BOOL";
        public const string strTID_BOOL8 = "BOOL8";

        // Scaled data types of ConversionInfo
        public enum ScaledDataType
        {
            /// <summary>
            /// Tied to the numeric value of TagDataType.TypeID.Float, so casting between the two
            /// enums keeps the same number.
            /// </summary>
            REAL = (int)TagDataType.TypeID.Float
        }

        ////// Enumeration Type
        public enum TagNameTypes
        {
            NAME_TAG = 0,
            NAME_DATATYPE = 1,
            NAME_SCOPE = 2
        }

        public static ResourceManager GetResourceMgr()
        {
            // The base name resolves to BradeVel.Drivers.SAEJ1939.TagData.TagDataString, which
            // must match the embedded resource's manifest name.
            string strBaseName = string.Format("{0}.TagDataString",
                                               typeof(SAEJ1939_TAG_Def).Namespace);
            // A new manager is built on every call, so each GetString call constructs one.
            return new ResourceManager(strBaseName,
                                       Assembly.GetExecutingAssembly());
        }

        public static string GetString(string name)
        {
            // ResourceManager.GetString returns null when no entry with this name exists for the
            // current UI culture or its fallbacks.
            return GetResourceMgr().GetString(name);
        }

        // PGN Length
        public static void SetPGNLength(TagInfo tagInfo, ushort Length)
        {
            // Length occupies bits 0-10 of Info2 (0..2047); e.g. Length 1785 (0x6F9) ORs in 0x6F9,
            // while Length 2048 masks to 0.
            tagInfo.Info2 |= (ushort)(Length & 0x7ff);
        }
        public static ushort GetPGNLength(TagInfo tagInfo)
        {
            // Reads back only the low 11 bits, so the TX, RX and RMW flags above them don't leak
            // into the length.
            return (ushort)(tagInfo.Info2 & 0x7ff);
        }
        // Is the RX-list used?
        public static void SetRXList(TagInfo tagInfo, bool RXListON)
        {
            if (RXListON)
            {
                tagInfo.SetInfo2((ushort)0x1000);
            }
            else
            {
                tagInfo.ResetInfo2((ushort)0x1000);
            }
        }
        public static bool GetRXList(TagInfo tagInfo)
        {
            // Bit 12 of Info2 (0x1000), just above the TX-list bit.
            return tagInfo.GetInfo2((ushort)0x1000);
        }
        // Is the TX-list used?
        public static void SetTXList(TagInfo tagInfo, bool TXListON)
        {
            if (TXListON)
            {
                // Bit 11 (0x800) sits directly above the 11-bit PGN length field.
                tagInfo.SetInfo2((ushort)0x800);
            }
            else
            {
                tagInfo.ResetInfo2((ushort)0x800);
            }
        }
        public static bool GetTXList(TagInfo tagInfo)
        {
            return tagInfo.GetInfo2((ushort)0x800);
        }
        // Address
        public static void SetAddress(TagInfo tagInfo, uint Address)
        {
            // Address fills bits 0-7 of Info1; e.g. 0x1F3 masks to 0xF3.
            tagInfo.Info1 |= (Address & 0xff);
        }
        public static uint GetAddress(TagInfo tagInfo)
        {
            return ((tagInfo.Info1) & 0xff);
        }
        // Priority
        public static void SetPriority(TagInfo tagInfo, uint Priority)
        {
            // Priority takes bits 8-10; e.g. Priority 6 becomes 0x600, and values above 7 keep
            // only their low three bits.
            tagInfo.Info1 |= (Priority & 0x7) << 8;
        }
        public static uint GetPriority(TagInfo tagInfo)
        {
            return (((tagInfo.Info1) >> 8) & 0x7);
        }
        // Cycle
        public static void SetCycle(TagInfo tagInfo, uint Cycle)
        {
            // Cycle fills the upper 16 bits; e.g. 1000 (0x3E8) becomes 0x03E80000.
            tagInfo.Info1 |= (Cycle & 0xffff) << 16;
        }
        public static uint GetCycle(TagInfo tagInfo)
        {
            return (((tagInfo.Info1) >> 16) & 0xffff);
        }
        // SPN Length
        public static void SetSPNLength(TagInfo tagInfo, ushort Length)
        {
            // A ushort already fits in 16 bits, so no mask is needed before shifting it into bits
            // 16-31.
            tagInfo.Info1 |= (uint)Length << 16;
        }
        public static ushort GetSPNLength(TagInfo tagInfo)
        {
            // Shifting right by 16 leaves only the upper half, so the cast to ushort loses
            // nothing.
            return (ushort)(tagInfo.Info1 >> 16);
        }

        // Is to convert?
        public static void SetConversionFlag(TagInfo tagInfo, bool ConversionON)
        {
            if (ConversionON)
            {
                tagInfo.SetInfo2((ushort)0x1000);
            }
            else
            {
                tagInfo.ResetInfo2((ushort)0x1000);
            }
        }
        public static bool GetConversionFlag(TagInfo tagInfo)
        {
            return tagInfo.GetInfo2((ushort)0x1000);
        }
        // Offset
        public static void SetOffset(TagInfo tagInfo, uint Offset)
        {
            // Offset fills bits 0-15 of Info1; e.g. 0x12345 masks to 0x2345.
            tagInfo.Info1 |= (Offset & 0xffff);
        }
        public static uint GetOffset(TagInfo tagInfo)
        {
            return ((tagInfo.Info1) & 0xffff);
        }

        // Read-Only(GRead)
        public static void SetRRFlag(TagInfo tagInfo, bool RRFlag)
        {
            if (RRFlag)
            {
                // Bit 15 of Info1 (0x8000).
                tagInfo.SetInfo1(0x8000);
            }
            else
            {
                tagInfo.ResetInfo1(0x8000);
            }
        }
        public static bool GetRRFlag(TagInfo tagInfo)
        {
            return tagInfo.GetInfo1(0x8000);
        }

        // Read_Modify_Write
        public static void SetRMWFlag(TagInfo tagInfo, bool RMWFlag)
        {
            if (RMWFlag)
            {
                // Bit 13 of Info2 (0x2000).
                tagInfo.SetInfo2((ushort)0x2000);
            }
            else
            {
                tagInfo.ResetInfo2((ushort)0x2000);
            }
        }
        public static bool GetRMWFlag(TagInfo tagInfo)
        {
            return tagInfo.GetInfo2((ushort)0x2000);
        }

        // CheckCycleRateFlag
        public static void SetCheckRCycleRateFlag(TagInfo tagInfo, bool bFlag)
        {
            if (bFlag)
            {
                // Bit 14 of Info1 (0x4000).
                tagInfo.SetInfo1(0x4000);
            }
            else
            {
                tagInfo.ResetInfo1(0x4000);
            }
        }
        public static bool GetCheckRCycleRateFlag(TagInfo tagInfo)
        {
            return tagInfo.GetInfo1(0x4000);
        }

        /// <summary>
        /// Returns true when strName is acceptable as the kind of name given by Type and is no
        /// longer than MaxNameLength. When IsUseUnicodeString is false, characters U+0080..U+00FF
        /// are also refused.
        /// </summary>
        public static bool IsValidIECNames(string strName, int MaxNameLength,
       TagNameTypes Type, bool IsUseUnicodeString)
        {
            // Are Null or Zero?
            if (strName == null
                || strName.Length < 0
                || (strName.Length == 0
                    && Type != TagNameTypes.NAME_SCOPE)
                || strName.Length > MaxNameLength)
            {
                // Null, over-long or empty names fail, except that an empty scope is allowed
                // through.
                return false;
            }

            if (Type == TagNameTypes.NAME_SCOPE && strName.Length == 0)
            {
                // An empty scope is accepted here, before the leading-character test, which would
                // fail on an empty string.
                return true;
            }

            // Only the first character is tested: it must be an ASCII letter, digit, underscore,
            // parenthesis or slash; e.g. "_Speed" passes, "#Speed" fails.
            Regex Pattern = new Regex("^[0-9a-zA-Z_()/]");
            Match IsInvalid = Pattern.Match(strName);
            if (!IsInvalid.Success)
            {
                return false;
            }

            if (!IsUseUnicodeString)
            {
                // Checks only the range U+0080..U+00FF; other characters are left to the later
                // checks.
                Pattern = new Regex("[\\x80-\\xff]");
                IsInvalid = Pattern.Match(strName);
                if (IsInvalid.Success)
                {
                    return false;
                }
            }

            switch (Type)
            {
                case TagNameTypes.NAME_DATATYPE:
                    // Any run of characters outside word characters, whitespace, brackets, comma,
                    // dot, parentheses, slash, minus and plus fails the name. The optional leading
                    // underscore doesn't change whether a match exists. E.g. "ARRAY[0..3] OF INT"
                    // passes, "INT;" fails.
                    Pattern = new Regex("_?[^\\d\\w\\s\\[\\]\\,\\.\\(\\)\\/\\-\\+]+");
                    IsInvalid = Pattern.Match(strName);
                    if (IsInvalid.Success)
                    {
                        return false;
                    }
                    break;

                case TagNameTypes.NAME_TAG:
                case TagNameTypes.NAME_SCOPE:
                    // Any non-word character fails. A tag such as "(A)" passes the
                    // leading-character test but is refused here, while "Motor_1" passes.
                    Pattern = new Regex("_?[^\\d\\w]+");
                    IsInvalid = Pattern.Match(strName);
                    if (IsInvalid.Success)
                    {
                        return false;
                    }
                    break;
            } //switch case

            // Other Type values skip the switch and are accepted once the earlier checks pass.
            return true;
        }

    }
}
