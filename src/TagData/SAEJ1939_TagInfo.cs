/*
 * Supplies this driver's tag object. It clones itself with the same Unicode setting, accepts only
 * names made of digits and underscores, and reports the disabled flag as never set.
 */
using System;

using BradeVel.BaseClasses.EditDriver.TagData;
using BradeVel.BaseClasses.EditDriver.Def;

namespace BradeVel.Drivers.SAEJ1939.TagData
{
    class SAEJ1939_TagInfo : TagInfo
    {
        public SAEJ1939_TagInfo(bool UseUnicode) : base(UseUnicode)
        {
        }

        protected override TagInfo NewTagInfoHelper()
        {
            return (new SAEJ1939_TagInfo(IsUseUnicodeString));
        }

        /// <summary>
        /// 유효한 이름인지 검사한다
        /// </summary>
        /// <param name="strName"></param>
        /// <param name="MaxNameLength"></param>
        /// <returns></returns>
        public override bool IsValidName(string strName, int MaxNameLength)
        {
            // Null, empty or over-long names are rejected before the scan. Each character must
            // then be an ASCII digit, an underscore or another Unicode decimal digit, so "12_3"
            // passes while "A1" fails at its first character.
            if ((strName == null) || (strName.Length == 0)) 
                return false;

            if (strName.Length > MaxNameLength) 
                return false;

            char[] chars = strName.ToCharArray();
            foreach (char ch in chars)
            {
                if ((ch >= '0') && (ch <= '9'))
                    continue;

                if (ch == '_')
                    continue;

                if (Char.IsDigit(ch))
                    continue;

                return false;
            }

            return true;
        }

        /// <summary>
        /// The disabled-flag methods keep no state: set and clear do nothing, and the getter always
        /// returns false.
        /// </summary>
        public override void SetDisabledFlag()
        {
        }

        public override bool GetDisabledFlag()
        {
            return false;
        }

        public override void ClearDisabledFlag()
        {
        }
    }
}
