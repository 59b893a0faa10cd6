/*
 * Exercises the driver's configuration pages made by NewGUI: DoDataExchange(false) loads a page,
 * and DoDataExchange(true) saves it, returning 0 on success as the tests expect. The pages covered
 * are the port page with its 16-hex-digit NAME, the NAME dialog, the machine page and the tag
 * address page. StoreTagData puts a tag file of model 1 with one TX tag into the driver's tag
 * manager. The machine page, the tag address page and MergeExtraSoftPLCInfo then read that file.
 * Each test gets a new DriverProperty.
 */
using System.Windows.Forms;
using BradeVel.BaseClasses.EditDriver;
using BradeVel.BaseClasses.EditDriver.TagData;
using BradeVel.Drivers.SAEJ1939.TagData;
using Xunit;

namespace BradeVel.Drivers.SAEJ1939.Tests
{
    public class PageTests
    {
        private readonly DriverProperty _Driver = new DriverProperty();

        private static T Find<T>(Control page, string name) where T : Control
        {
            return (T)page.Controls.Find(name, true)[0];
        }

        /// <summary>Stores a tag file of model 1 as the machine page's Edit would, with one TX PGN tag.</summary>
        private void StoreTagData()
        {
            DriverTagData data = _Driver.NewDriverTagDataHelper();
            TagFile file = data.NewTagFileHelper();
            file.Name = "PGNData01";
            file.Model = 1;
            TagInfo tag = file.NewTagInfoHelper();
            // The tag address page later lists 5_0 with the members of INTERNAL_REG. SetTXList
            // makes it the one TX PGN counted in the extra data.
            tag.Name = "5_0";
            tag.TypeName = "INTERNAL_REG";
            SAEJ1939_TAG_Def.SetTXList(tag, true);
            Assert.Equal(0u, file.AddTagInfo(tag, false));
            data.SetTagFile(file);
            _Driver.TagManager.SetDriverTagData(data);
        }

        [Fact]
        public void DriverNamesComeFromItsStrings()
        {
            Assert.Equal("SAE J1939", _Driver.GetPropertyName(0));
            Assert.Equal("SAE", _Driver.GetPropertyMakerName(0));
        }

        [Fact]
        public void PortPageSavesTheNameAsSixteenHexDigitsAndRevertsABadOne()
        {
            DriverControl page = (DriverControl)_Driver.NewGUI(0, "guiportgmu");
            // The page is loaded first so its controls hold the current settings before they are
            // changed.
            page.DoDataExchange(false);
            TextBox name = Find<TextBox>(page, "tbName");
            Find<NumericUpDown>(page, "udAddress").Value = 200;
            Find<ComboBox>(page, "cbSpeed").SelectedIndex = 1;

            // A short hex value is accepted and saved padded to 16 digits.
            name.Text = "1A";
            Assert.Equal(0u, page.DoDataExchange(true));
            page.DoDataExchange(false);
            // A value that is not hex fails with 0xffff, and the field goes back to the last saved
            // NAME.
            name.Text = "ZZ";
            Assert.Equal(0xffffu, page.DoDataExchange(true));

            Assert.Equal("000000000000001A", name.Text);
            IDriverAPIs api = _Driver.DriverAPIs(0);
            Assert.Equal("000000000000001A", api["[gmu],name"]);
            Assert.Equal("200", api["[gmu],preferredaddress"]);
            // The speed is saved as its list index, 1, which the summary shows as 500 kbit/s.
            Assert.Equal("1", api["[gmu],baudrate"]);
            string summary = (string)_Driver.GetPropertySummary(0, "[gmu,summary]");
            Assert.Contains("NAME: 000000000000001A", summary);
            Assert.Contains("Preferred address: 200", summary);
            Assert.Contains("Baud rate: 500 kbit/s", summary);
        }

        [Fact]
        public void NameDialogSplitsTheFieldsAndAnEditChangesOnlyItsBits()
        {
            // The first hex digit A is binary 1010: the top bit sets the arbitrary address flag,
            // and the next three bits, 010, give industry group 2. The last digits, 0x102, give
            // identity 258.
            using (PortNameConfig dialog = new PortNameConfig("A000000000000102"))
            {
                Assert.True(dialog.chArbitrary.Checked);
                Assert.Equal(2, dialog.cbIndustryGroup.SelectedIndex);
                Assert.Equal(258, dialog.udIdentity.Value);

                // Function 0x81 replaces only its two hex digits, the fifth and sixth from the
                // left, and leaves the rest of the NAME as it was.
                dialog.udFunction.Value = 0x81;

                Assert.Equal("A000810000000102", dialog.tbName.Text);
            }
        }

        [Fact]
        public void MachinePageWritesTheModelAndSavesTheExtraTagData()
        {
            StoreTagData();
            IDriverAPIs api = _Driver.DriverAPIs(0);
            api["[node],model"] = "001";
            DriverControl page = (DriverControl)_Driver.NewGUI(0, "guimachinegmu");
            page.DoDataExchange(false);

            Assert.Equal(0u, page.DoDataExchange(true));

            Assert.Equal("001", api["[node],model"]);
            byte[] extra = null;
            Assert.Equal(0, _Driver.ExtraTagManager.GetDriverExtraTagData(_Driver.MyPlcCode, ref extra));
            // Byte 4 is the low byte of the TX PGN count, the third 16-bit header field in the
            // layout TagFileTests checks.
            Assert.Equal(1, extra[4]);   // one TX PGN
            Assert.True(_Driver.TagManager.IsTagPLCType(_Driver.MyPlcCode, 1));
        }

        [Fact]
        public void TagAddressPageListsTagsAndMembersAndGivesThePickBack()
        {
            StoreTagData();
            IDriverAPIs api = _Driver.DriverAPIs(0);
            api["dev,model"] = "1";
            DriverControl page = (DriverControl)_Driver.NewGUI(0, "guiworddevice");
            // The device page loads with the stored tag file and the model 1 set just above.
            page.DoDataExchange(false);

            ListView list = Find<ListView>(page, "TreeListViewObj");
            Assert.Equal("PGN / SPN", list.Columns[0].Text);
            Assert.Equal("Description", list.Columns[1].Text);
            Assert.Equal(2 * 26, list.Items.Count);   // 999_0 and 5_0, each with its 25 members
            Assert.Equal(new object[] { "(All)", "INTERNAL_REG" }, new System.Collections.ArrayList(Find<ComboBox>(page, "cmbShowFilter").Items).ToArray());

            using (Form host = new Form())
            {
                host.Controls.Add(page);
                host.Show();
                // Item 26 is 5_0 itself, after 999_0 and its 25 members, so item 27 is the first
                // member of 5_0. The page is put in a shown host form before the item is selected.
                list.Items[27].Selected = true;
            }
            Assert.Equal(0u, page.DoDataExchange(true));
            Assert.Equal("5_0.ARRAY", api["dev,address"]);
        }

        [Fact]
        public void MergeExtraSoftPlcInfoAnswersByModelAddressesAndData()
        {
            StoreTagData();
            // Model 2 and an empty address list are both answered with 0. Model 1 with an address
            // gives uint.MaxValue, both for null data and for a one-byte array.
            Assert.Equal(0u, _Driver.MergeExtraSoftPLCInfo(0, 2, new[] { "5_0" }, new byte[] { 1 }));
            Assert.Equal(0u, _Driver.MergeExtraSoftPLCInfo(0, 1, new string[0], new byte[] { 1 }));
            Assert.Equal(uint.MaxValue, _Driver.MergeExtraSoftPLCInfo(0, 1, new[] { "5_0" }, null));
            Assert.Equal(uint.MaxValue, _Driver.MergeExtraSoftPLCInfo(0, 1, new[] { "5_0" }, new byte[] { 1 }));
        }
    }
}
