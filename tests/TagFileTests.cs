/*
 * Tests SAEJ1939_TagFile directly, building PGN structure types as the tag editor does: a BYTE
 * array member covering the payload, followed by the SPN members. Types are added with
 * AddTagDataType, which returns 0 on success or a nonzero code for each refused case. The helpers
 * Member, PgnType and Tag set the SPN length and offset, the PGN in Info, and the tag's length and
 * TX and RX lists through SAEJ1939_TAG_Def. The tests check a new file's predefined contents, the
 * structure rules, refusal to overwrite a type in use, the binary extra tag data with its
 * conversions, and removing a PGN type along with its own array.
 */
using System;
using System.Collections;
using System.IO;
using BradeVel.BaseClasses.EditDriver.TagData;
using BradeVel.Drivers.SAEJ1939;
using BradeVel.Drivers.SAEJ1939.TagData;
using Xunit;

namespace BradeVel.Drivers.SAEJ1939.Tests
{
    public class TagFileTests
    {
        private readonly DriverProperty _Driver = new DriverProperty();

        private SAEJ1939_TagFile NewTagFile()
        {
            // Every call builds a new file from the same driver, so the reread in the extra data
            // test sees what was stored in that driver's extra tag manager.
            return (SAEJ1939_TagFile)_Driver.NewDriverTagDataHelper().NewTagFileHelper();
        }

        private static TagInfo Member(TagFile file, string name, string typeName, ushort bits = 0, uint offset = 0)
        {
            TagInfo member = file.NewTagInfoHelper();
            member.Name = name;
            member.TypeName = typeName;
            // The type number is looked up by name, and is 0 for a name the file lacks.
            member.Type = file.GetDataTypeNo(typeName);
            SAEJ1939_TAG_Def.SetSPNLength(member, bits);
            SAEJ1939_TAG_Def.SetOffset(member, offset);
            return member;
        }

        /// <summary>A PGN type as the tag editor builds it: its BYTE array first, then the SPNs.</summary>
        private static TagDataType PgnType(TagFile file, string name, uint pgn, int length, params TagInfo[] spns)
        {
            // For a length of 8 this gives BYTE[0..7]. The array is added only once, so PGNs of
            // the same length share it.
            string arrayName = "BYTE[0.." + (length - 1) + "]";
            if (file.GetDataTypeNo(arrayName) == 0)
            {
                TagDataType array = file.NewTagDataTypeHelper();
                array.Name = arrayName;
                array.Type = (uint)TagDataType.TypeID.ARRAY;
                ArrayInfo info = (ArrayInfo)array.CreateSubInfo(TagDataType.TypeID.ARRAY);
                info.BaseType = file.GetDataTypeNo("BYTE");
                info.BaseTypeName = "BYTE";
                info.DimensionList.Add(new ArrayInfo.DimensionInfo { LowerBound = 0, UpperBound = length - 1 });
                array.SubInfo = info;
                Assert.Equal(0u, file.AddTagDataType(array, file.GetAddressInfoList(array), false));
            }
            // The structure type itself is not added here; each test adds it and checks the code
            // returned.
            TagDataType type = file.NewTagDataTypeHelper();
            type.Name = name;
            type.Type = (uint)TagDataType.TypeID.STRUCTURE;
            // Info holds the PGN from bit 14 up; any PGN below 2^18 still fits in a uint once
            // shifted.
            type.Info = pgn << 14;
            StructureInfo structure = (StructureInfo)type.CreateSubInfo(TagDataType.TypeID.STRUCTURE);
            structure.MemberList.Add(Member(file, "ARRAY", arrayName));
            structure.MemberList.AddRange(spns);
            type.SubInfo = structure;
            return type;
        }

        private static TagInfo Tag(TagFile file, string name, string typeName, ushort length, bool tx, bool rx)
        {
            TagInfo tag = file.NewTagInfoHelper();
            tag.Name = name;
            tag.TypeName = typeName;
            SAEJ1939_TAG_Def.SetPGNLength(tag, length);
            SAEJ1939_TAG_Def.SetTXList(tag, tx);
            SAEJ1939_TAG_Def.SetRXList(tag, rx);
            // The tag is added at once; its PGN length later counts toward the DRAM size in the
            // extra data.
            Assert.Equal(0u, file.AddTagInfo(tag, false));
            return tag;
        }

        [Fact]
        public void NewTagFileHoldsThePredefinedTypesAndSystemTag()
        {
            SAEJ1939_TagFile file = NewTagFile();

            // The predefined types end at INTERNAL_REG, number 43. The only tag is the system tag
            // 999_0 of that type, and the type has 25 members.
            Assert.Equal(41u, file.GetDataTypeNo("BYTE[0..78]"));
            Assert.Equal(42u, file.GetDataTypeNo("STRING(16)"));
            Assert.Equal(43u, file.GetDataTypeNo("INTERNAL_REG"));
            TagInfo system = (TagInfo)Assert.Single(file.TagUdefType);
            Assert.Equal("999_0", system.Name);
            Assert.Equal(43u, system.Type);
            Assert.Equal(25, file.GetDataType("INTERNAL_REG").MemberList.Count);
        }

        [Fact]
        public void PgnStructureRulesRefuseBadMembers()
        {
            SAEJ1939_TagFile file = NewTagFile();
            Func<TagDataType, uint> add = type => file.AddTagDataType(type, file.GetAddressInfoList(type), false);

            TagDataType noArrayFirst = PgnType(file, "EEC1", 61444, 8, Member(file, "190", "WORD", 16, 24));
            // Reversing puts the SPN before the ARRAY member, which is refused with 16.
            noArrayFirst.MemberList.Reverse();
            Assert.Equal(16u, add(noArrayFirst));

            // An offset of 56 with 16 bits would end at bit 72, past the 64 bits of 8 bytes, and
            // gives 17; two members named 190 give 28.
            Assert.Equal(17u, add(PgnType(file, "EEC1", 61444, 8, Member(file, "190", "WORD", 16, 56))));
            Assert.Equal(28u, add(PgnType(file, "EEC1", 61444, 8, Member(file, "190", "WORD", 16, 24), Member(file, "190", "BYTE", 8, 0))));
            // None of the refused adds left EEC1 in the file.
            Assert.False(file.ContainsDataType("EEC1"));

            // An offset of 48 plus 16 bits ends exactly at bit 64, so this type is accepted.
            Assert.Equal(0u, add(PgnType(file, "EEC1", 61444, 8, Member(file, "190", "WORD", 16, 48))));
            Assert.Equal(45u, file.GetDataTypeNo("EEC1"));
        }

        [Fact]
        public void OverwritingATypeThatATagInUseHasIsRefused()
        {
            SAEJ1939_TagFile file = NewTagFile();
            TagDataType type = PgnType(file, "EEC1", 61444, 8, Member(file, "190", "WORD", 16, 24));
            Assert.Equal(0u, file.AddTagDataType(type, file.GetAddressInfoList(type), false));
            // A tag marked as in use locks its type, so the new EEC1 is refused even with
            // overwrite set to true.
            Tag(file, "5_61444", "EEC1", 8, true, false).SetUsingFlag();

            TagDataType again = PgnType(file, "EEC1", 61444, 8, Member(file, "190", "WORD", 16, 0));
            Assert.Equal((uint)TagFile.TagFileResult.TAG_ERROR_DATATYPEINUSE, file.AddTagDataType(again, file.GetAddressInfoList(again), true));
        }

        [Fact]
        public void ExtraTagDataHoldsTxThenRxRecordsAndItsConversionsReadBack()
        {
            SAEJ1939_TagFile file = NewTagFile();
            TagInfo speed = Member(file, "190", "WORD", 16, 24);
            // The conversion flag on SPN 190 and the entry under 61444.190 are what the extra data
            // carries for that SPN.
            SAEJ1939_TAG_Def.SetConversionFlag(speed, true);
            TagDataType eec1 = PgnType(file, "EEC1", 61444, 8, speed);
            TagDataType et1 = PgnType(file, "ET1", 65262, 8, Member(file, "110", "BYTE", 8, 0));
            Assert.Equal(0u, file.AddTagDataType(eec1, file.GetAddressInfoList(eec1), false));
            Assert.Equal(0u, file.AddTagDataType(et1, file.GetAddressInfoList(et1), false));
            Tag(file, "5_61444", "EEC1", 8, true, false);
            Tag(file, "6_65262", "ET1", 8, false, true);
            ConversionInfo conversion = new ConversionInfo(TagDataType.TypeID.UWord);
            // UpdateScaledDataType accepts the numeric scaling and offset; the scaled type it
            // picks reads back below as Long.
            Assert.True(conversion.UpdateScaledDataType("2", "-100"));
            file._ConversionData["61444.190"] = conversion;

            byte[] data;
            file.CreateDriverExtraTagData(out data);

            // BinaryReader reads little endian; the header's six 16-bit values take 12 bytes, and
            // the records start at byte 16.
            BinaryReader reader = new BinaryReader(new MemoryStream(data));
            Assert.Equal(1, reader.ReadUInt16());   // version
            Assert.Equal(16, reader.ReadUInt16());  // DRAM size: both PGN lengths
            Assert.Equal(1, reader.ReadUInt16());   // TX PGNs
            Assert.Equal(48, reader.ReadUInt16());  // one PGN record and one SPN record
            Assert.Equal(1, reader.ReadUInt16());   // RX PGNs
            Assert.Equal(48, reader.ReadUInt16());
            // The header plus one TX block and one RX block make 16 + 48 + 48 = 112 bytes.
            Assert.Equal(16 + 48 + 48, data.Length);
            reader.BaseStream.Position = 16;
            // Each block starts with its PGN as a 32-bit value: TX first at byte 16, then RX at
            // byte 64.
            Assert.Equal(61444u, reader.ReadUInt32());
            reader.BaseStream.Position = 16 + 48;
            Assert.Equal(65262u, reader.ReadUInt32());

            // Storing the data in the driver lets a new tag file made from the same driver read
            // the conversion back.
            _Driver.ExtraTagManager.SetDriverExtraTagData(_Driver.MyPlcCode, data);
            SAEJ1939_TagFile reread = NewTagFile();
            ConversionInfo back = (ConversionInfo)reread._ConversionData["61444.190"];
            Assert.True(back.Enabled);
            Assert.Equal((ushort)TagDataType.TypeID.Long, back.ScaledDataType);
            Assert.Equal(2, back.ScalingB);
            Assert.Equal(-100, back.OffsetB);
        }

        [Fact]
        public void RemovingAPgnTypeTakesItsOwnArrayAndRenumbersLaterTypes()
        {
            SAEJ1939_TagFile file = NewTagFile();
            TagDataType unused = PgnType(file, "CCVS", 65265, 5, Member(file, "84", "WORD", 16, 8));
            Assert.Equal(0u, file.AddTagDataType(unused, file.GetAddressInfoList(unused), false));
            TagDataType used = PgnType(file, "EEC1", 61444, 8, Member(file, "190", "WORD", 16, 24));
            Assert.Equal(0u, file.AddTagDataType(used, file.GetAddressInfoList(used), false));
            Tag(file, "5_61444", "EEC1", 8, true, false);

            // EEC1 is refused because tag 5_61444 uses it. The unused CCVS is removed together
            // with BYTE[0..4], the array only it had, while the predefined BYTE[0..78] stays.
            Assert.False(file.RemoveTagDataTypeIncludingFollowers("EEC1"));
            Assert.True(file.RemoveTagDataTypeIncludingFollowers("CCVS"));

            Assert.False(file.ContainsDataType("CCVS"));
            Assert.False(file.ContainsDataType("BYTE[0..4]"));
            Assert.True(file.ContainsDataType("BYTE[0..78]"));
            byte[] data;
            file.CreateDriverExtraTagData(out data);
            // With CCVS gone, the first TX record at byte 16 belongs to EEC1.
            Assert.Equal(61444u, BitConverter.ToUInt32(data, 16));
        }
    }
}
