/*
 * Holds SAEJ1939 driver tag data: the constructor loads the driver's extra info bytes through the
 * extra tag manager, and each tag file it creates receives this object.
 */
using System.Windows.Forms;
using BradeVel.BaseClasses.EditDriver;
using BradeVel.BaseClasses.EditDriver.TagData;

namespace BradeVel.Drivers.SAEJ1939.TagData
{
    public class SAEJ1939_DriverTagData : DriverTagData
    {
        private byte[] _DriverExtraInfo;
        public SAEJ1939_DriverTagData(uint MyPlcCode, bool UseUnicode, DriverProperty dp) 
                : base(MyPlcCode, UseUnicode, dp)
        {
            // Passed by ref so the manager can assign the field directly; the base constructor has
            // already run by this point.
            dp.ExtraTagManager.GetDriverExtraTagData(MyPlcCode, ref _DriverExtraInfo);
        }

        public override TagFile NewTagFileHelper()
        {
            return new SAEJ1939_TagFile(_UseUnicode, this);
        }

        #region Property

        public byte[] DriverExtraInfo
        {
            get { return _DriverExtraInfo; }
            set { _DriverExtraInfo = value; }
        }

        #endregion Property
    } // End of class SAEJ1939_DriverTagData
}
