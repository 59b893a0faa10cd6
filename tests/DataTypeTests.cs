/*
 * Drives the SAE J1939 data type editor form through its controls, which are found by name,
 * against a tag file made for the test. It builds a string type, fills a PGN structure from the
 * predefined list, and opens a member's conversion dialog through the grid's private click
 * handler. Each test then checks what reaches the file after OK. Forms are shown before their
 * controls are set, and the Dialogs helpers answer any modal box or dialog an action opens, so
 * each click returns. A refused OK leaves the file without the type, which GetDataTypeNo reports
 * as 0.
 */
using System.Reflection;
using System.Windows.Forms;
using BradeVel.BaseClasses.EditDriver.TagData;
using BradeVel.BaseClasses.EditDriver.TagData.Control.DataTypes;
using BradeVel.Drivers.SAEJ1939.TagData;
using BradeVel.Drivers.SAEJ1939.TagData.Control.DataTypes;
using BradeVel.Drivers.SAEJ1939.TagData.Form;
using Xunit;
using static BradeVel.Drivers.SAEJ1939.Tests.Dialogs;

namespace BradeVel.Drivers.SAEJ1939.Tests
{
    public class DataTypeTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts from its own newly
        /// created tag file.
        /// </summary>
        private readonly SAEJ1939_TagFile _File = (SAEJ1939_TagFile)new DriverProperty().NewDriverTagDataHelper().NewTagFileHelper();

        /// <summary>A shown data type form of a new type of the kind named.</summary>
        private SAEJ1939_EditDataTypeForm NewTypeForm(string kind)
        {
            SAEJ1939_EditDataTypeForm form = new SAEJ1939_EditDataTypeForm();
            // Passing null as the type opens the form for a new type; the edit step of the
            // structure test passes a saved type instead.
            form.Initialize(_File, null);
            form.Show();
            ComboBox kinds = Find<ComboBox>(form, "_DataTypeSelectList");
            foreach (DataTypeItem item in kinds.Items)
            {
                // The loop does not stop at a match, so the last item with the name stays
                // selected; with no match the selection is left as it was.
                if (item.TypeName == kind)
                    kinds.SelectedItem = item;
            }
            return form;
        }

        /// <summary>A new PGN structure form filled from the predefined CCVS.</summary>
        private SAEJ1939_EditDataTypeForm NewCcvsForm()
        {
            // The PGN structure form is the STRUCT kind; picking an entry of cbPGNType fills the
            // name, PGN, description and member rows, as the next test checks.
            SAEJ1939_EditDataTypeForm form = NewTypeForm("STRUCT");
            ComboBox predefined = Find<ComboBox>(form, "cbPGNType");
            foreach (string item in predefined.Items)
            {
                // Entries start with their PGN number, so this prefix picks the CCVS entry, 65265;
                // as in NewTypeForm, the last match wins.
                if (item.StartsWith("65265"))
                    predefined.SelectedItem = item;
            }
            return form;
        }

        [Fact]
        public void StringTypeIsNamedByItsLength()
        {
            using (SAEJ1939_EditDataTypeForm form = NewTypeForm("STRING"))
            {
                // Setting the length renames the type at once, so 20 gives STRING(20).
                Find<NumericUpDown>(form, "_Length").Value = 20;
                Assert.Equal("STRING(20)", Find<TextBox>(form, "_DataTypeName").Text);

                Find<Button>(form, "_OKButton").PerformClick();
            }
            // DataSize is counted in bits: 20 characters of 8 bits each is 160.
            Assert.Equal(20u * 8, _File.GetDataType("STRING(20)").DataSize);
        }

        [Fact]
        public void PredefinedPgnFillsTheStructureAndADuplicateSpnIsMarkedOnItsRow()
        {
            using (SAEJ1939_EditDataTypeForm form = NewCcvsForm())
            {
                // The grid leaves out the ARRAY member, so grid row 1 is member 2 of the saved
                // type.
                DataGridView members = Find<DataGridView>(form, "dataGridView_memberList");
                Assert.Equal("CCVS", Find<TextBox>(form, "_DataTypeName").Text);
                Assert.Equal(65265, Find<NumericUpDown>(form, "udPGN").Value);
                Assert.Equal("Cruise Control/Vehicle Speed", Find<TextBox>(form, "tbDescription").Text);
                Assert.Equal("WORD", members.Rows[0].Cells[1].FormattedValue);
                Assert.Equal("595", members.Rows[1].Cells[0].Value.ToString());

                // Renaming row 1 to 84 makes it match row 0, so OK must refuse the type and keep
                // the form open.
                members.Rows[1].Cells[0].Value = "84";
                Application.DoEvents();   // the rows are on the screen, as when a user clicks OK
                Assert.Equal("A member name of \"CCVS\" is used twice.", MessageOf(() => Find<Button>(form, "_OKButton").PerformClick()));
                Assert.NotEmpty(members.Rows[0].ErrorText);   // the first row of the name used twice
                // The refused OK added nothing: the name still has no type number.
                Assert.Equal(0u, _File.GetDataTypeNo("CCVS"));

                // Restoring the name lets the same OK go through.
                members.Rows[1].Cells[0].Value = "595";
                Find<Button>(form, "_OKButton").PerformClick();
            }
            TagDataType ccvs = _File.GetDataType("CCVS");
            // Info keeps the PGN from bit 14 up, as the PgnType helper in TagFileTests builds it,
            // so shifting back gives 65265.
            Assert.Equal(65265u, ccvs.Info >> 14);
            Assert.Equal(3, ccvs.MemberList.Count);   // ARRAY, 84 and 595
            // The ARRAY member covers the 8-byte payload, hence BYTE[0..7].
            Assert.Equal("BYTE[0..7]", ((TagInfo)ccvs.MemberList[0]).TypeName);
            using (SAEJ1939_EditDataTypeForm edit = new SAEJ1939_EditDataTypeForm())
            {
                // Opening with the saved type loads it back: the member names, and a length of 8
                // that matches BYTE[0..7].
                edit.Initialize(_File, ccvs);
                DataGridView members = Find<DataGridView>(edit, "dataGridView_memberList");
                Assert.Equal("595", members.Rows[1].Cells[0].Value);
                Assert.Equal(8, Find<NumericUpDown>(edit, "udLength").Value);
            }
        }

        [Fact]
        public void ConversionSettingsScaleAByteToIntAndOkKeepsThemWhileCancelRestores()
        {
            using (SAEJ1939_EditDataTypeForm form = NewCcvsForm())
            {
                // The grid's parent is the structure control that owns the private cell click
                // handler. Reflection reaches the handler so the conversion dialog opens without a
                // real click.
                SAEJ1939_StructureDataType pgn = (SAEJ1939_StructureDataType)Find<DataGridView>(form, "dataGridView_memberList").Parent;
                MethodInfo click = typeof(SAEJ1939_StructureDataType).GetMethod("dataGridView_memberList_CellContentClick", BindingFlags.Instance | BindingFlags.NonPublic);
                DataGridView members = Find<DataGridView>(form, "dataGridView_memberList");

                // Column 6 of row 1 is the settings cell of SPN 595; Answer hands the dialog it
                // opens to the lambda and closes it if it is still open.
                Answer(() => click.Invoke(pgn, new object[] { members, new DataGridViewCellEventArgs(6, 1) }), dialog =>
                {
                    Assert.Equal("595", Find<TextBox>(dialog, "tbSPN").Text);
                    Assert.Equal("Cruise Control Active", Find<TextBox>(dialog, "tbDescription").Text);
                    SAEJ1939_ConversionSettings settings = (SAEJ1939_ConversionSettings)dialog;
                    Assert.False(Find<TextBox>(dialog, "tbOffset").Enabled);   // conversion off
                    // Checking Conversion enables the offset field. An offset that is not a number
                    // makes UpdateConversionInfo return false and resets the field to 0.
                    Find<CheckBox>(dialog, "cbConversion").Checked = true;
                    Find<TextBox>(dialog, "tbOffset").Text = "abc";
                    Assert.False(settings.UpdateConversionInfo());
                    Assert.Equal("0", Find<TextBox>(dialog, "tbOffset").Text);
                    // With scaling 2 and offset -100, the dialog picks INT as the scaled type.
                    Find<TextBox>(dialog, "tbScaling").Text = "2";
                    Find<TextBox>(dialog, "tbOffset").Text = "-100";
                    Assert.True(settings.UpdateConversionInfo());
                    Assert.Equal("INT", Find<ComboBox>(dialog, "cbScaledType").Text);
                    // A maximum that is not a number keeps OK from closing the dialog; a valid one
                    // lets it close and store the settings.
                    Find<TextBox>(dialog, "tbMaximum").Text = "abc";
                    Find<Button>(dialog, "btOK").PerformClick();
                    Assert.Equal(DialogResult.None, dialog.DialogResult);   // stays open for the correction
                    Find<TextBox>(dialog, "tbMaximum").Text = "3";
                    Find<Button>(dialog, "btOK").PerformClick();
                });
                // Conversion settings are kept in the file under the key PGN.SPN, here 65265.595,
                // and the member's grid row now shows the scaled type.
                ConversionInfo kept = (ConversionInfo)_File._ConversionData["65265.595"];
                Assert.True(kept.Enabled);
                Assert.Equal(2, kept.ScalingB);
                Assert.Equal("INT", members.Rows[1].Cells[1].FormattedValue);

                Answer(() => click.Invoke(pgn, new object[] { members, new DataGridViewCellEventArgs(6, 1) }), dialog =>
                {
                    // Cancel after an update must bring back the earlier settings, so the stored
                    // scaling stays 2 rather than 5.
                    Find<TextBox>(dialog, "tbScaling").Text = "5";
                    ((SAEJ1939_ConversionSettings)dialog).UpdateConversionInfo();
                    Find<Button>(dialog, "btCancel").PerformClick();
                });
                Assert.Equal(2, ((ConversionInfo)_File._ConversionData["65265.595"]).ScalingB);
            }
        }

        [Fact]
        public void AMemberOfATypeAloneIsRefusedForItsNameAndOnceNamedTakesTheColumnMinima()
        {
            using (SAEJ1939_EditDataTypeForm form = NewCcvsForm())
            {
                DataGridView members = Find<DataGridView>(form, "dataGridView_memberList");
                SAEJ1939_StructureDataType pgn = (SAEJ1939_StructureDataType)members.Parent;
                MethodInfo click = typeof(SAEJ1939_StructureDataType).GetMethod("dataGridView_memberList_CellContentClick", BindingFlags.Instance | BindingFlags.NonPublic);
                // The new row gets only the WORD type copied from row 0, and no SPN name.
                int row = members.Rows.Add();
                members.Rows[row].Cells[1].Value = members.Rows[0].Cells[1].Value;   // WORD picked, nothing else

                // With no SPN named, the settings cell opens neither a message nor a dialog, so
                // MessageOf returns null.
                Assert.Null(MessageOf(() => click.Invoke(pgn, new object[] { members, new DataGridViewCellEventArgs(6, row) })));   // no SPN, no settings
                // OK then refuses the type with error 29, formatted with the type name.
                Assert.Equal(TagDef.GetErrorString(29, "CCVS"), MessageOf(() => Find<Button>(form, "_OKButton").PerformClick()));

                // Naming the SPN is enough for OK to pass. The length and offset the user never
                // set are saved as 1 and 0.
                members.Rows[row].Cells[0].Value = "1000";
                Find<Button>(form, "_OKButton").PerformClick();
            }
            // Index 3 comes after ARRAY, 84 and 595.
            TagInfo member = (TagInfo)_File.GetDataType("CCVS").MemberList[3];
            Assert.Equal("1000", member.Name);
            Assert.Equal(1, SAEJ1939_TAG_Def.GetSPNLength(member));
            Assert.Equal(0u, SAEJ1939_TAG_Def.GetOffset(member));
        }
    }
}
