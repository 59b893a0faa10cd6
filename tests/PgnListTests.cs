/*
 * Adds and edits J1939 PGN tags through the tag form, then checks the tag list control and the
 * export of user-defined PGNs against the same tag file. That file is made new for each test, with
 * the driver APIs of index 0. EditTag opens the form, lets the test set its fields, clicks OK and
 * returns the form's result. Picking a predefined PGN fills the form's type, comment, length and
 * cycle. The list control is checked inside a shown host form, with its filter combo and delete
 * button.
 */
using System.IO;
using System.Text;
using System.Windows.Forms;
using BradeVel.BaseClasses.EditDriver.TagData;
using BradeVel.Drivers.SAEJ1939.TagData;
using BradeVel.Drivers.SAEJ1939.TagData.Control;
using BradeVel.Drivers.SAEJ1939.TagData.Form;
using Xunit;

namespace BradeVel.Drivers.SAEJ1939.Tests
{
    public class PgnListTests
    {
        private readonly DriverProperty _Driver = new DriverProperty();
        private readonly SAEJ1939_TagFile _File;

        public PgnListTests()
        {
            _File = (SAEJ1939_TagFile)_Driver.NewDriverTagDataHelper().NewTagFileHelper();
            _File.DriverAPIs = _Driver.DriverAPIs(0);
        }

        private static T Find<T>(Control owner, string name) where T : Control
        {
            return (T)owner.Controls.Find(name, true)[0];
        }

        /// <summary>Opens the tag form, lets the change act on its fields and clicks OK; the form's answer.</summary>
        private DialogResult EditTag(TagInfo tag, System.Action<SAEJ1939_EditTagForm> change)
        {
            using (SAEJ1939_EditTagForm form = new SAEJ1939_EditTagForm())
            {
                // A null tag opens the form for a new tag; the last argument is true only when an
                // existing tag is edited.
                form.Initialize(_File, tag, _File.DriverAPIs, tag != null);
                form.Show();
                change(form);
                Find<Button>(form, "_OKButton").PerformClick();
                return form.DialogResult;
            }
        }

        private static void PickPgn(SAEJ1939_EditTagForm form, string pgn)
        {
            ComboBox box = Find<ComboBox>(form, "cbPGNType");
            // Entries start with their PGN, and the last entry matching the prefix stays selected.
            foreach (string item in box.Items)
            {
                if (item.StartsWith(pgn))
                    box.SelectedItem = item;
            }
        }

        [Fact]
        public void AddingAPredefinedPgnCreatesTheTagAndItsTypes()
        {
            Assert.Equal(DialogResult.OK, EditTag(null, form =>
            {
                // Picking 65260 fills in VI with 17 bytes and a cycle of 10000.
                PickPgn(form, "65260");
                Assert.Equal("VI", Find<ComboBox>(form, "_DataTypeList").Text);
                Assert.Equal("Vehicle Identification", Find<TextBox>(form, "_CommentTxt").Text);
                Assert.Equal(17, Find<NumericUpDown>(form, "udLength").Value);
                Assert.Equal(10000, Find<NumericUpDown>(form, "udCycle").Value);
                Find<NumericUpDown>(form, "udAddress").Value = 5;
                Find<CheckBox>(form, "chAddRXList").Checked = false;
            }));

            // The tag is named by address and PGN, here 5_65260. It has priority 6, TX is on as
            // the form left it, and RX is off as unchecked.
            TagInfo tag = _File.GetTagInfo("5_65260");
            Assert.Equal("VI", tag.TypeName);
            Assert.Equal(6u, SAEJ1939_TAG_Def.GetPriority(tag));
            Assert.True(SAEJ1939_TAG_Def.GetTXList(tag));
            Assert.False(SAEJ1939_TAG_Def.GetRXList(tag));
            // A 17-byte payload needs BYTE[0..16], and the string SPN needs STRING(17); both were
            // added along with the tag.
            Assert.NotEqual(0u, _File.GetDataTypeNo("BYTE[0..16]"));
            Assert.NotEqual(0u, _File.GetDataTypeNo("STRING(17)"));
            TagDataType type = _File.GetDataType("VI");
            Assert.Equal("STRING(17)", ((TagInfo)type.MemberList[1]).TypeName);
        }

        [Fact]
        public void EditingATagKeepsItsPlaceAndChangesItsCycle()
        {
            EditTag(null, form => PickPgn(form, "61444"));
            // With no address set, the tag gets address 0.
            TagInfo tag = _File.GetTagInfo("0_61444");

            Assert.Equal(DialogResult.OK, EditTag(tag, form => Find<NumericUpDown>(form, "udCycle").Value = 500));

            Assert.Equal(500u, SAEJ1939_TAG_Def.GetCycle(_File.GetTagInfo("0_61444")));
            // Editing replaced the tag in place rather than adding one: the file still holds only
            // the system tag 999_0 and this tag.
            Assert.Equal(2, _File.TagUdefType.Count);   // 999_0 and the edited tag
        }

        [Fact]
        public void PgnListHidesSystemTagsFiltersTxRxAndDeletes()
        {
            EditTag(null, form => PickPgn(form, "61444"));
            EditTag(null, form => { PickPgn(form, "65262"); Find<CheckBox>(form, "chAddRXList").Checked = false; });
            using (Form host = new Form())
            {
                SAEJ1939_TagMainInfoControl control = new SAEJ1939_TagMainInfoControl();
                host.Controls.Add(control);
                control.Initialize(_Driver, null, _File, null);
                host.Show();
                ListView tags = Find<ListView>(control, "_TagView");
                ListView types = Find<ListView>(control, "_DataTypeView");
                ComboBox listType = Find<ComboBox>(control, "cbListType");

                // The system tag 999_0 is not listed.
                Assert.Equal(new[] { "0_61444", "0_65262" }, new[] { tags.Items[0].Text, tags.Items[1].Text });
                Assert.Equal(2, tags.Items.Count);
                // The 7 + 5 rows are EEC1 with its ARRAY and 5 SPNs, and ET1 with its ARRAY and 3
                // SPNs, each type on a row of its own.
                Assert.Equal(7 + 5, types.Items.Count);   // EEC1 and ET1 with their members, no INTERNAL_REG
                // Index 2 keeps only 0_61444, the tag whose RX box stayed checked; index 1 lists
                // both tags, since both are on TX.
                listType.SelectedIndex = 2;
                Assert.Equal("0_61444", tags.Items[0].Text);
                Assert.Single(tags.Items);
                listType.SelectedIndex = 1;
                Assert.Equal(2, tags.Items.Count);

                // Deleting the selected second row removes 0_65262 from the file as well as from
                // the list.
                tags.Items[1].Selected = true;
                Find<Button>(control, "_DeleteTagButton").PerformClick();
                Assert.Single(tags.Items);
                Assert.Null(_File.GetTagInfo("0_65262"));
            }
        }

        [Fact]
        public void ExportWritesTheFifteenColumnsALineForEachSpn()
        {
            EditTag(null, form => PickPgn(form, "65262"));
            MemoryStream stream = new MemoryStream();
            // UTF8Encoding(false) writes no byte order mark. Disposing the writer flushes it, and
            // MemoryStream.ToArray still works after the stream is closed.
            using (StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false)))
            {
                Assert.Equal(0u, new SAEJ1939_TagMainInfoControl().ExportUserDefinedPGNs(writer, _File));
            }

            // Splitting on \n and trimming \r reads the lines whatever line ending the writer
            // used.
            string[] lines = Encoding.UTF8.GetString(stream.ToArray()).TrimEnd().Split('\n');
            Assert.Equal(4, lines.Length);   // header and the three SPNs of ET1
            Assert.Equal(15, lines[0].Split('\t').Length);
            // The third SPN of ET1 shows the per-SPN columns: a 2-byte WORD at position 3.1, with
            // offset -273 and resolution 0.03125.
            Assert.Equal("65262\tET1\tEngine Temperature 1\t8\t6\t1\tYES\t175\tEngine Oil Temperature 1\t2 bytes\tWORD\t3.1\t-273\t0.03125\t-273 to 1735",
                lines[3].TrimEnd('\r'));
        }
    }
}
