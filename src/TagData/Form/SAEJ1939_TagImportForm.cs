/*
 * Import dialog for the SAEJ1939 driver: it reuses the base tag import form and hosts the
 * SAEJ1939 tag import control.
 */
using BradeVel.BaseClasses.EditDriver.TagData.Control;
using BradeVel.BaseClasses.EditDriver.TagData.Form;
using BradeVel.Drivers.SAEJ1939.TagData.Control;

namespace BradeVel.Drivers.SAEJ1939.TagData.Form
{
    public class SAEJ1939_TagImportForm : TagImportForm
    {
        protected override TagImportControl NewTagImportControl()
        {
            return new SAEJ1939_TagImportControl();
        }
    } // End of class SAEJ1939_TagImportForm
}
