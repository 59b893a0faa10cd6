/*
 * Narrows which base types a subrange may use and what limits apply. IsSupportSubrangeBaseDataType
 * answers first. GetRange calls it, then supplies this driver's own limits for WORD, USINT and
 * DWORD and leaves all other types to the base class.
 */
using BradeVel.BaseClasses.EditDriver.TagData;
using BradeVel.BaseClasses.EditDriver.Def;

namespace BradeVel.Drivers.SAEJ1939.TagData
{
    public class SAEJ1939_SubRangeInfo : SubRangeInfo
    {
        public SAEJ1939_SubRangeInfo(bool UseUnicode)
            : base(UseUnicode)
        {
        }

        public override bool IsSupportSubrangeBaseDataType(TypeID id)
        {
            bool bChkType = false;

            // WORD, DWORD, DATE and TIME_OF_DAY are allowed here, and BYTE, BOOL, REAL, TIME,
            // DATE_AND_TIME and STRING are refused, whatever the base class says. Every other
            // type, including USINT, follows the base answer.
            switch (id)
            {
                case TypeID.TID_WORD:
                case TypeID.TID_DWORD:
                case TypeID.TID_DATE:
                case TypeID.TID_TIME_OF_DAY:
                    bChkType = true;
                    break;

                case TypeID.TID_BYTE:
                case TypeID.TID_BOOL:
                case TypeID.TID_REAL:
                case TypeID.TID_TIME:
                case TypeID.TID_DATE_AND_TIME:
                case TypeID.TID_STRING:
                    bChkType = false;
                    break;
                default:
                    bChkType = base.IsSupportSubrangeBaseDataType(id);
                    break;
            }

            return bChkType;
        }

        public override bool GetRange(TypeID id, out decimal MinLowRange, out decimal MaxHighRange)
        {
            decimal i64Max, i64Min;
            // Both limits start at 0, so an unsupported type returns false with a range of 0..0.
            MinLowRange = 0;
            MaxHighRange = 0;

            if (!IsSupportSubrangeBaseDataType(id))
                return false;

            bool bRet = true;
            switch (id)
            {
                case TypeID.TID_WORD: //uint16
                    {
                        i64Max = (decimal)(65535);
                        i64Min = (decimal)(0);

                        MinLowRange = i64Min;
                        MaxHighRange = i64Max;
                    }
                    break;
                // USINT is not in the override's own list, so this range applies only when the
                // base class supports USINT. Otherwise GetRange returns false before reaching this
                // case.
                case TypeID.TID_USINT:
                    {
                        i64Min = 0;
                        i64Max = 255;

                        MinLowRange = i64Min;
                        MaxHighRange = i64Max;
                    }
                    break;
                case TypeID.TID_DWORD:
                    {
                        i64Min = 0;
                        // 4294967295 is 2^32 - 1, the largest 32-bit unsigned value, and decimal
                        // holds it exactly.
                        i64Max = 4294967295;

                        MinLowRange = i64Min;
                        MaxHighRange = i64Max;
                    }
                    break;
                default:
                    // Supported types without a case here, such as DATE and TIME_OF_DAY, take
                    // their limits and result from the base class.
                    bRet = base.GetRange(id, out MinLowRange, out MaxHighRange);
                    break;
            }

            return bRet;
        }
    }
}
