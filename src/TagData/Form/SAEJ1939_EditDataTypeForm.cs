/*
 * Add/edit data type dialog for the SAEJ1939 driver: it reuses the base edit data type form and
 * hosts the SAEJ1939 edit data type control.
 */
using BradeVel.BaseClasses.EditDriver.TagData.Control;
using BradeVel.BaseClasses.EditDriver.TagData.Form;
using BradeVel.Drivers.SAEJ1939.TagData.Control;

namespace BradeVel.Drivers.SAEJ1939.TagData.Form
{
    public class SAEJ1939_EditDataTypeForm : EditDataTypeForm
    {
        protected override EditDataTypeControl NewEditDataTypeControl()
        {
            return new SAEJ1939_EditDataTypeControl();
        }
    } // End of class SAEJ1939_EditDataTypeForm
}
