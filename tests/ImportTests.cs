/*
 * Runs the PGN import form on tab-separated files written to the temp folder. Analyze reads a file
 * and lists the types it would add; OK imports them into the test's tag file after an overwrite
 * question. Each test instance makes its own DriverProperty and tag file, with the driver APIs of
 * index 0 attached, and both are handed to the form at Initialize. The tests cover the listed
 * types, an SPN length with a double space, skip versus overwrite of existing types, a round trip
 * through export, and the errors for a wrong file or missing columns.
 */
using System.IO;
using System.Text;
using System.Windows.Forms;
using BradeVel.BaseClasses.EditDriver.TagData;
using BradeVel.Drivers.SAEJ1939.TagData;
using BradeVel.Drivers.SAEJ1939.TagData.Control;
using BradeVel.Drivers.SAEJ1939.TagData.Form;
using Xunit;
using static BradeVel.Drivers.SAEJ1939.Tests.Dialogs;

namespace BradeVel.Drivers.SAEJ1939.Tests
{
    public class ImportTests
    {
        /// <summary>
        /// These are the 15 tab-separated column titles; a CSV with only four of them is refused
        /// with error 6 in the last test.
        /// </summary>
        private const string Header = "PGN\tAcronym\tParameter Group Label\tPGN Data Length\tDefault Priority\tTransmission Rate\tSupport\tSPN\tSPN Name\tSPN Length\tSPN Size\tSPN Position in PGN\tOffset\tResolution\tData Range";
        /// <summary>
        /// Two PGNs of one SPN each: DM1 with a 2-bit field at position 1.7, and CI with a 5-byte
        /// string over bytes 1-5.
        /// </summary>
        private static readonly string[] TwoPgns =
        {
            Header,
            "65226\tDM1\tActive Diagnostic Trouble Codes\t8\t6\t1000\tYES\t1213\tMalfunction Indicator Lamp Status\t2 bits\tBYTE\t1.7\t0\t1\t0 to 3",
            "65259\tCI\tComponent Identification\t20\t6\t5000\tYES\t586\tMake\t5 bytes\tSTRING\t1-5\t\t\t",
        };

        private readonly DriverProperty _Driver = new DriverProperty();
        private readonly SAEJ1939_TagFile _File;

        public ImportTests()
        {
            _File = (SAEJ1939_TagFile)_Driver.NewDriverTagDataHelper().NewTagFileHelper();
            _File.DriverAPIs = _Driver.DriverAPIs(0);
        }

        private static string Write(string name, params string[] lines)
        {
            // Files go to the temp folder under a fixed name, so a later write with the same name
            // replaces the earlier one.
            string path = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllLines(path, lines);
            return path;
        }

        /// <summary>Opens the import form on the file, clicks Analyze and hands the form to the check; the message shown, if any.</summary>
        private string Analyze(string path, System.Action<SAEJ1939_TagImportForm> then)
        {
            using (SAEJ1939_TagImportForm form = new SAEJ1939_TagImportForm())
            {
                form.Initialize(_Driver, _File.DriverAPIs, _File, _Driver.MyPlcCode);
                form.Show();
                Find<TextBox>(form, "_SelectImportFilePath").Text = path;
                Button analyze = null;
                // The Analyze button is found by its caption among the panel's controls, not by
                // control name.
                foreach (Control child in Find<Panel>(form, "_SelectImportFilePanel").Controls)
                {
                    if (child.Text == "Analyze")
                        analyze = (Button)child;
                }
                // Any message box the analysis shows is closed and its text returned; null means
                // none showed.
                string message = MessageOf(() => analyze.PerformClick());
                then(form);
                return message;
            }
        }

        /// <summary>Imports the analysed file, answering the overwrite question, if one comes, with the named button.</summary>
        private static void Import(Form form, string overwriteAnswer)
        {
            // The first form OK opens is the overwrite question, answered by the button whose
            // caption matches. A second form, such as a closing message, is closed without being
            // read.
            Answer(() => Find<Button>(form, "_OKButton").PerformClick(), question =>
            {
                foreach (Control child in question.Controls)
                {
                    if (child.Text == overwriteAnswer)
                        ((Button)child).PerformClick();
                }
            }, message => { });
        }

        [Fact]
        public void AnalysisListsPgnArrayAndStringTypesAndImportAddsThem()
        {
            Analyze(Write("twopgns.csv", TwoPgns), form =>
            {
                ListView types = Find<ListView>(form, "_DataTypeView");
                StringBuilder names = new StringBuilder();
                foreach (ListViewItem item in types.Items)
                    names.Append(item.Text.Trim()).Append(' ');
                // Each PGN lists its byte array, the PGN type, its ARRAY member and its SPN. CI
                // also brings STRING(5) from its 5-byte string SPN, and BYTE[0..19] from its
                // length of 20.
                Assert.Equal("BYTE[0..7] DM1 ARRAY 1213 BYTE[0..19] STRING(5) CI ARRAY 586 ", names.ToString());

                Import(form, "Overwrite all");
            });
            Assert.Equal(65226u, _File.GetDataType("DM1").Info >> 14);
            // Member 1 is the SPN that follows the ARRAY member.
            Assert.Equal("STRING(5)", ((TagInfo)_File.GetDataType("CI").MemberList[1]).TypeName);
            Assert.NotEqual(0u, _File.GetDataTypeNo("BYTE[0..19]"));
        }

        [Fact]
        public void AnSpnLengthWithADoubleSpaceIsReadInItsUnit()
        {
            // The length written with two spaces, 2  bits, must still be read as 2 bits.
            Analyze(Write("space.csv", Header, TwoPgns[1].Replace("2 bits", "2  bits")), form => Import(form, "Overwrite all"));
            Assert.Equal(2, SAEJ1939_TAG_Def.GetSPNLength((TagInfo)_File.GetDataType("DM1").MemberList[1]));
        }

        [Fact]
        public void AnExistingTypeIsKeptOnSkipAndReplacedOnOverwrite()
        {
            string path = Write("twopgns.csv", TwoPgns);
            Analyze(path, form => Import(form, "Overwrite all"));
            // Zeroing Info marks the stored DM1, so it shows whether a later import replaced it.
            _File.GetDataType("DM1").Info = 0;

            Analyze(path, form => Import(form, "Skip all"));
            Assert.Equal(0u, _File.GetDataType("DM1").Info);

            Analyze(path, form => Import(form, "Overwrite all"));
            Assert.Equal(65226u, _File.GetDataType("DM1").Info >> 14);
        }

        [Fact]
        public void ExportedPgnsImportAsTheSameTypes()
        {
            Analyze(Write("twopgns.csv", TwoPgns), form => Import(form, "Overwrite all"));
            string exported = Path.Combine(Path.GetTempPath(), "exported.csv");
            using (StreamWriter writer = new StreamWriter(exported))
                new SAEJ1939_TagMainInfoControl().ExportUserDefinedPGNs(writer, _File);

            SAEJ1939_TagFile source = _File;
            // A second instance has its own driver and new tag file, so this import starts without
            // DM1 and CI.
            ImportTests target = new ImportTests();
            target.Analyze(exported, form => Import(form, "Overwrite all"));

            foreach (string name in new[] { "DM1", "CI" })
            {
                TagDataType type = target._File.GetDataType(name);
                // Info holds the PGN, so equal values and equal member counts show the export
                // carried each type's SPNs across.
                Assert.Equal(source.GetDataType(name).Info, type.Info);
                Assert.Equal(source.GetDataType(name).MemberList.Count, type.MemberList.Count);
            }
            Assert.Equal("STRING(5)", ((TagInfo)target._File.GetDataType("CI").MemberList[1]).TypeName);
        }

        [Fact]
        public void ANonCsvFileGivesError5AndACsvWithoutTheColumnsError6()
        {
            // A .txt name gives error 5, and a CSV with only four of the columns gives error 6.
            Assert.Equal(TagDef.GetErrorString(5, ""), Analyze(Write("pgns.txt", TwoPgns), form => { }));
            Assert.Equal(TagDef.GetErrorString(6, ""), Analyze(Write("short.csv", "PGN\tAcronym\tParameter Group Label\tPGN Data Length", "1\tA\tB\t8"), form => { }));
        }
    }
}
