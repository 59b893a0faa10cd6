/*
 * Validates a structure's member list for this driver. The member count must lie in 1..65535, each
 * member name must pass the tag-name rules, and all names must be unique.
 */
using System;
using System.Collections;

using BradeVel.BaseClasses.EditDriver.TagData;
using BradeVel.BaseClasses.EditDriver.Def;

namespace BradeVel.Drivers.SAEJ1939.TagData
{
    public class SAEJ1939_StructureInfo : StructureInfo
    {
        public SAEJ1939_StructureInfo(bool UseUnicode) : base(UseUnicode)
        {
        }

        /// <summary>
        /// Structure 구축에 사용되는 변수인 TagInfo List의 유효성을 체크한다.
        /// Structure는 변수가 최소 1개 이상 존재하여야 한다.
        /// </summary>
        /// <returns></returns>
        public override UInt32 IsValid(out TagInfo error_member)
        {
            error_member = null;

            // 최소 1개 이상 등록해야 함.
            if (MemberList.Count < 1 || 65535 < MemberList.Count)
                return 27;

            // Members are checked in list order, name validity before duplication, and the first
            // failing member is returned. For names "A", "B", "A" the third gives 28. Comparison
            // is exact and case-sensitive.
            ArrayList list_name = new ArrayList();

            foreach (TagInfo taginfo in MemberList)
            {
                if (!SAEJ1939_TAG_Def.IsValidIECNames(taginfo.Name, 255, SAEJ1939_TAG_Def.TagNameTypes.NAME_TAG, this.IsUseUnicodeString))
                {
                    error_member = taginfo;
                    return 29;
                }

                if (list_name.Contains(taginfo.Name))
                {
                    error_member = taginfo;
                    return 28;
                }
                list_name.Add(taginfo.Name);
            }

            return 0;
        }
    }
}
