/*
 * Restricts this driver's arrays to exactly one dimension and checks dimension bounds against the
 * Int32 range before the base validation runs.
 */
using System;

using BradeVel.BaseClasses.EditDriver.TagData;

namespace BradeVel.Drivers.SAEJ1939.TagData
{
    public class SAEJ1939_ArrayInfo : ArrayInfo
    {
        public const int MAX_ARRAY_DIM = 1;

        public SAEJ1939_ArrayInfo(bool UseUnicode)
            : base(UseUnicode)
        {

        }

        /// <summary>
        /// MinBound , MaxBound가 허용 가능 범위내에 있는지 체크한다
        /// </summary>
        /// <param name="dinfo"></param>
        /// <returns></returns>
        protected override bool ChkDimInfoBound(DimensionInfo dinfo)
        {
            // Each bound must lie within int.MinValue..int.MaxValue; either bound outside that
            // range returns false.
            if ((dinfo.LowerBound < int.MinValue) ||
                (int.MaxValue < dinfo.LowerBound))
                return false;

            if ((dinfo.UpperBound < int.MinValue) ||
                (int.MaxValue < dinfo.UpperBound))
                return false;

            return true;
        }

        public override UInt32 IsValid()
        {
            // Zero dimensions, or more than MAX_ARRAY_DIM, give code 25 without calling the base
            // check.
            if (DimensionList.Count == 0 || MAX_ARRAY_DIM < DimensionList.Count)
                return 25;

            return base.IsValid();
        }
    }
}
