/*
 * Extends the base tag file for a J1939 driver. It seeds predefined data types and one predefined
 * tag, checks PGN structures against the size of their leading ARRAY member, and imports or
 * removes data types with conflict handling. CreateDriverExtraTagData turns every user-defined tag
 * marked for TX or RX into a binary block: a 16-byte header, then a 16-byte record per PGN and a
 * 32-byte record per SPN. LoadConversionData reads that same layout back into the shared
 * _ConversionData table. The constructor fills that table before seeding the predefined types, and
 * the export later looks each SPN up in it by a "PGN.SPN" key.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using BradeVel.BaseClasses.EditDriver.TagData.Form;
using BaseTagData = BradeVel.BaseClasses.EditDriver.TagData;

namespace BradeVel.Drivers.SAEJ1939.TagData
{
    public class SAEJ1939_TagFile : BaseTagData.TagFile
    {
        #region Constants

        /// <summary>
        /// Written as the first header field; LoadConversionData reads it and discards it.
        /// </summary>
        private const ushort EXTRATAGDATA_VERSION = 0x0001;

        /// <summary>
        /// Eight 16-bit header fields make these 16 bytes: version, DRAM size, TX count, TX data
        /// size, RX count, RX data size and two zero words. LoadConversionData also rejects any
        /// stored block shorter than this.
        /// </summary>
        private const int EXTRATAGDATA_HEADER_LEN = 16;
        /// <summary>
        /// One PGN record as LoadConversionData reads it: 4-byte PGN, 2-byte length, address byte,
        /// priority byte, 2-byte cycle, 2-byte SPN count, then a flag byte and three zero bytes.
        /// </summary>
        private const int EXTRATAGDATA_PGN_LEN = 16;
        /// <summary>
        /// One SPN record: 12 bytes (number, length, offset, flag and padding), then 20 bytes of
        /// conversion data (two 16-bit type codes and four 32-bit values). CreateDriverExtraTagData
        /// sizes its output array from these constants, so they must match exactly what its write
        /// loops emit.
        /// </summary>
        private const int EXTRATAGDATA_SPN_LEN = 32;

        public const BradeVel.BaseClasses.EditDriver.Def.TypeID PGNTagDataTypeID = BradeVel.BaseClasses.EditDriver.Def.TypeID.TID_STRUCT;

        #endregion

        #region Variables

        BradeVel.BaseClasses.EditDriver.IDriverAPIs _DrvAPIs = null;

        public bool _PGNDATFileLoaded = false;
        public bool _SortPGNTypesByName = false;

        /// <summary>
        /// Both lists stay null until LoadPGNDATFile gets as far as BuildPGNPreDefinedTable, which
        /// fills them through out parameters.
        /// </summary>
        public ArrayList _PGNTagList = null;
        public ArrayList _PGNTypeList = null;

        /// <summary>
        /// Holds DriverExtraInfo, the stored binary block that LoadConversionData parses. The
        /// constructor assigns it before that parse runs.
        /// </summary>
        public SAEJ1939_DriverTagData _DriverTagData = null;
        /// <summary>
        /// Maps strings of the form PGN, dot, SPN to ConversionInfo objects; for example PGN 5 and
        /// SPN 12 give the key "5.12". LoadConversionData fills it, and CreateDriverExtraTagData
        /// looks up each SPN it writes.
        /// </summary>
        public Hashtable _ConversionData = null;

        /// <summary>
        /// Row i describes the type named in PreDefinedStuctureNames[i]. The first row holds the
        /// array's base type name and its lower and upper bounds. The second holds a count that is
        /// multiplied by 8 to give the string's DataSize. The third is a flat run of member name,
        /// type name and comment triples, so its length must stay a multiple of three.
        /// </summary>
        public string[][] PreDefinedStructureMembers = {
                                                           new string[]
                                                               {"BYTE", "0", "78"}
                                                           ,
                                                           new string[]
                                                               {
                                                                   "16"
                                                               }
                                                           ,
                                                           new string[]
                                                               {
                                                                   "ARRAY", "BYTE[0..78]", "Internal Register Area"
                                                                   , "0", "BYTE", "Assigned Address",
                                                                   "1", "STRING(16)", "NAME 16#",
                                                                   "2", "WORD", "Baudrate",
                                                                   "3", "DWORD", "Active Address List 1",
                                                                   "4", "DWORD", "Active Address List 2",
                                                                   "5", "DWORD", "Active Address List 3",
                                                                   "6", "DWORD", "Active Address List 4",
                                                                   "7", "DWORD", "Active Address List 5",
                                                                   "8", "DWORD", "Active Address List 6",
                                                                   "9", "DWORD", "Active Address List 7",
                                                                   "10", "DWORD", "Active Address List 8",
                                                                   "11", "DWORD", "J1939 FW Version",
                                                                   "12", "WORD", "Error Num",
                                                                   "13", "WORD", "Error Status 1",
                                                                   "14", "WORD", "Error Status 2",
                                                                   "15", "WORD", "Error Status 3",
                                                                   "16", "WORD", "Error Status 4",
                                                                   "17", "WORD", "Error Status 5",
                                                                   "18", "WORD", "Error Status 6",
                                                                   "19", "WORD", "Error Status 7",
                                                                   "20", "WORD", "Error Status 8",
                                                                   "21", "WORD", "Error Status 9",
                                                                   "22", "WORD", "Error Status 10",
                                                                   "23", "WORD", "Error Reset"
                                                               }
                                                       };
        #endregion

        /// <summary>
        /// The order matters. _DriverTagData is assigned first because LoadConversionData reads its
        /// DriverExtraInfo. SetDefaultPreDefinedDataTypes then registers the built-in types and the
        /// predefined tag, so every new instance starts with them.
        /// </summary>
        public SAEJ1939_TagFile(bool UseUnicode, SAEJ1939_DriverTagData DriverTagData)
            : base(UseUnicode)
        {
            _DriverTagData = DriverTagData;

            //Load Differential Conversion Information
            _ConversionData = new Hashtable();
            LoadConversionData();

            SetDefaultPreDefinedDataTypes();
        }



        /// <summary>
        /// Tells the base class that this driver's tags carry no scope information.
        /// </summary>
        public override bool IsSuportScopeInfo
        {
            get { return (false); }
        }

        public override BaseTagData.TagInfo NewTagInfoHelper()
        {
            // SetDefaultPreDefinedDataTypes calls this for every structure member and for the
            // predefined tag, so each of them is created as an SAEJ1939_TagInfo.
            return new SAEJ1939_TagInfo(_UseUnicode);
        }

        public override BaseTagData.TagDataType NewTagDataTypeHelper()
        {
            return new SAEJ1939_TagDataType(IsUseUnicodeString);
        }

        /// <summary>
        /// A null type fails with TAG_ERROR_UNKNOWN. When overwriting, the replace is refused if
        /// any user-defined tag still in use refers to the type by name. Otherwise the base
        /// implementation does the add.
        /// </summary>
        public override uint AddTagDataType(BaseTagData.TagDataType DataType, ArrayList AddrList, bool OverWrite)
        {
            if (DataType == null)
                return (uint)TagFileResult.TAG_ERROR_UNKNOWN;

            if (OverWrite)
            {
                //Cannot overwrite data types already in use
                foreach (BaseTagData.TagInfo Tag in TagUdefType)
                {
                    // Both conditions must hold: a tag whose TypeName matches but whose using flag
                    // is clear does not block the overwrite.
                    if (Tag.TypeName == DataType.Name && Tag.GetUsingFlag())
                    {
                        return ((uint)TagFileResult.TAG_ERROR_DATATYPEINUSE);
                    }
                }
            }

            // Also reached without any in-use scan when OverWrite is false, so in that case the
            // base class decides how a duplicate name is handled.
            return base.AddTagDataType(DataType, AddrList, OverWrite);
        }


        /// <summary>
        /// The checks run in a fixed order, and the first failure decides the error code: null
        /// input, duplicate hash key when not overwriting, invalid name against the ANSI maximum
        /// length, then scope index.
        /// </summary>
        public override uint IsValidTagInfo(BaseTagData.TagInfo info, bool OverWrite)
        {
            if (info == null)
                return ((uint)TagFileResult.TAG_ERROR_UNKNOWN);

            if (!OverWrite && ContainsTagInfo(info.HashKey))
                return ((uint)TagFileResult.TAG_ERROR_ADD_ALREADYEXISTS);

            if (!info.IsValidName(BaseTagData.TagDef.TD_NAME_MAXANSILEN))
                return ((uint)TagFileResult.TAG_ERROR_ADD_TAGNAME);


            // Valid scope indexes run from 0 to ScopeInfos.Count - 1. An empty ScopeInfos
            // therefore rejects every tag.
            if (info.ScopeIndex >= ScopeInfos.Count)
                return ((uint)TagFileResult.TAG_ERROR_ADD_SCOPE);

            return (uint)TagFileResult.TAG_ERROR_SUCCESS;
        }

        /// <summary>
        /// The base validation runs first. Extra rules apply only to structures that pass it and
        /// have at least one member: the first member must be named ARRAY, and every other member
        /// must fit inside the byte area that array spans.
        /// </summary>
        public override uint IsValidDataType(BaseTagData.TagDataType DataType, bool OverWrite)
        {
            uint WriteResult = base.IsValidDataType(DataType, OverWrite);

            // Non-structures, and anything the base check already rejected, return the base result
            // unchanged.
            if (DataType.Type != (uint)BaseTagData.TagDataType.TypeID.STRUCTURE || WriteResult != (uint)TagFileResult.TAG_ERROR_SUCCESS)
            {
                return (WriteResult);
            }

            BaseTagData.StructureInfo StructTypeInfo;

            StructTypeInfo = DataType.SubInfo as BaseTagData.StructureInfo;

            // A structure without sub-info, or with an empty member list, is accepted without the
            // extra checks.
            if (StructTypeInfo == null || StructTypeInfo.MemberList.Count < 1)
            {
                return (WriteResult);
            }

            BaseTagData.TagInfo FirstType;

            FirstType = (BaseTagData.TagInfo)StructTypeInfo.MemberList[0];

            //First Member must be ARRAY[0..78]
            if (FirstType.Name != "ARRAY")
            {
                // Returns the raw code 16 when the first member is named anything other than
                // "ARRAY".
                return (16u);
            }

            //Check length of structure, must be within the Array base length       
            int BytesInStructure = GetArrayLength(FirstType) * 8;

            // The limit is the array length times 8. For BYTE[0..78] that is 79 * 8 = 632. A
            // member at offset 624 with length 16 reaches 640, which exceeds 632, so the method
            // returns 17. If GetArrayLength fails and gives 0, any member with a positive length
            // plus offset fails as well.
            foreach (BaseTagData.TagInfo ST in StructTypeInfo.MemberList)
            {
                if (ST.Name != "ARRAY")
                {
                    // Only the name "ARRAY" is exempt. Any other member, including a second
                    // ARRAY-typed one under a different name, is checked.
                    int SPNLength = SAEJ1939_TAG_Def.GetSPNLength(ST);
                    if ((SPNLength + SAEJ1939_TAG_Def.GetOffset(ST)) > BytesInStructure)
                    {
                        return (17u);
                    }
                }
            }

            return ((uint)TagFileResult.TAG_ERROR_SUCCESS);
        }

        /// <summary>
        /// Looks up the member's type by name and reads the first dimension of its array info. The
        /// count runs from 0 to UpperBound, and LowerBound is not used.
        /// </summary>
        private int GetArrayLength(BaseTagData.TagInfo ArrayMember)
        {
            try
            {
                BaseTagData.TagDataType Type = GetDataType(ArrayMember.TypeName);

                BaseTagData.ArrayInfo ArrayTypeInfo = (BaseTagData.ArrayInfo)Type.SubInfo;

                BaseTagData.ArrayInfo.DimensionInfo DimInfo;

                DimInfo = (BaseTagData.ArrayInfo.DimensionInfo)ArrayTypeInfo.DimensionList[0];


                // For BYTE[0..78], UpperBound is 78, so the result is 79.
                return (DimInfo.UpperBound + 1);
            }
            catch
            {
                // Any failure returns 0: an unknown type name, sub-info that is not ArrayInfo, or
                // an empty dimension list.
                return (0);
            }
        }

        #region Export Functions (PLC Info)

        /// <summary>
        /// Passes the call straight to the base implementation with the same arguments.
        /// </summary>
        public override uint ObtainExtraTagPLCInfo(string[] AddressList, out byte[] Data)
        {
            return base.ObtainExtraTagPLCInfo(AddressList, out Data);
        }
        #endregion

        #region Export Functions (Data Type)
        /// <summary>
        /// Returns true when every member's type is a base type, is already registered (a nonzero
        /// type number), or appears by exact name in DataTypeList. A type with a null member list
        /// also counts as resolved.
        /// </summary>
        protected override bool IsChildDataTypeAdded(ArrayList DataTypeList, BaseTagData.TagDataType DataType)
        {
            if (DataType.MemberList != null)
            {
                bool Finded;

                foreach (BaseTagData.TagInfo ti in DataType.MemberList)
                {
                    if (IsBaseDataType(ti.Type))
                    {
                        continue;
                    }
                    else if (GetDataTypeNo(ti.TypeName) != 0)
                    {
                        continue;
                    }

                    Finded = false;
                    foreach (BaseTagData.TagDataType tdt in DataTypeList)
                    {
                        if (tdt.Name.CompareTo(ti.TypeName) == 0)
                        {
                            Finded = true;
                            break;
                        }
                        else
                        {
                            Finded = false;
                        }
                    }
                    // One unresolved member makes the whole type unresolved, so the method stops
                    // at the first one.
                    if (!Finded)
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Tries once to add each type in DataTypeList that is not yet in FinishedList. Name
        /// conflicts are resolved according to OverWrite, and every outcome is written to the
        /// import log. The return value counts the entries added to FinishedList during this call,
        /// so 0 means nothing new was settled.
        /// </summary>
        protected override int ImportDataTypeHelper(BaseTagData.ImportLog log, ArrayList DataTypeList, ArrayList FinishedList, ArrayList AddrInfoList, ref BaseTagData.TagFile.OverWriteMode OverWrite)
        {
            // Taken before the loop so the return value covers only the types finished in this
            // call.
            int PreCount = FinishedList.Count;

            for (int i = 0; i < DataTypeList.Count; i++)
            {
                BaseTagData.TagDataType AddType = (BaseTagData.TagDataType)DataTypeList[i];
                // Skipped and attempted types are both added to FinishedList. This check therefore
                // prevents a second attempt when the caller repeats the call over the same list.
                if (!FinishedList.Contains(AddType))
                {
                    // Under OVERWRITE_ALL an existing name never triggers confirmation. Under
                    // SKIP_ALL, Skip stays true without a dialog, so every existing name is
                    // skipped.
                    if (OverWrite != BaseTagData.TagFile.OverWriteMode.OVERWRITE_ALL && ContainsDataType(AddType.Name))//need to confrim for overwrite data type
                    {
                        bool Skip = true;
                        if (OverWrite == BaseTagData.TagFile.OverWriteMode.ASK)
                        {
                            TagDataConfirmForm.TagDataDialogResult Result = TagDataConfirmForm.TagDataDialogResult.CANCEL;

                            string Message = String.Format(BaseTagData.TagDef.GetString("MSG_ERROR_REPLACE_EXISTED_DATA"),
                                AddType.Name, BaseTagData.TagDef.GetString("CONFLICT_TYPE_NAME_DATATYPE"));
                            using (TagDataConfirmForm f = new TagDataConfirmForm(BaseTagData.TagDef.GetString("DIALOG_TITLE_TAG_IMPORT"),
                                Message, SystemIcons.Exclamation))
                            {
                                // Types whose sub-info class is named SAEJ1939_ArrayInfo are
                                // overwritten without showing the dialog. Only this one type's
                                // decision is affected; the mode itself does not change.
                                if (AddType.SubInfo != null && AddType.SubInfo.GetType().Name.Equals("SAEJ1939_ArrayInfo"))
                                {
                                    Result = TagDataConfirmForm.TagDataDialogResult.OVERWRITE;
                                }
                                else
                                {
                                    f.ShowDialog();
                                    Result = f.DlgResult;
                                }
                            }
                            // The ALL answers change the ref OverWrite, so later types in this
                            // loop, and the caller, see OVERWRITE_ALL or SKIP_ALL. Cancel is
                            // handled the same as Skip.
                            switch (Result)
                            {
                                case TagDataConfirmForm.TagDataDialogResult.OVERWRITEALL:
                                    OverWrite = BaseTagData.TagFile.OverWriteMode.OVERWRITE_ALL;
                                    Skip = false;
                                    break;
                                case TagDataConfirmForm.TagDataDialogResult.SKIPALL:
                                    OverWrite = BaseTagData.TagFile.OverWriteMode.SKIP_ALL;
                                    Skip = true;
                                    break;
                                case TagDataConfirmForm.TagDataDialogResult.OVERWRITE:
                                    Skip = false;
                                    break;
                                case TagDataConfirmForm.TagDataDialogResult.SKIP:
                                case TagDataConfirmForm.TagDataDialogResult.CANCEL:
                                default:
                                    Skip = true;
                                    break;
                            }
                        }
                        // A skipped type still counts as finished and is logged as information,
                        // not as an error.
                        if (Skip)
                        {
                            FinishedList.Add(AddType);
                            log.AddLogWithResource(BaseTagData.ImportLog.DataKind.DATATYPE, BaseTagData.LogList.LogKind.INFORMATION, AddType.Name, "XML_INFO_SKIP_EXIST");
                            continue;
                        }
                    }

                    // A type whose base type ID cannot be set is not added to FinishedList and is
                    // not logged. It remains pending for a later call.
                    if (!SetBaseTypeID(AddType))//set base type id
                    {
                        continue; //have no base type
                    }

                    // Same as above for member type IDs: such a type is left unfinished for a
                    // later pass.
                    if (!SetMemberTypeID(AddType)) //set member type id
                    {
                        continue;
                    }

                    ArrayList AddrList = GetAddressInfoList(AddType, AddrInfoList);
                    // Passes true for overwrite because any name conflict has already been settled
                    // above. This goes through this class's AddTagDataType, so a type still in use
                    // can fail with TAG_ERROR_DATATYPEINUSE.
                    uint AddResult = AddTagDataType(AddType, AddrList, true);
                    // Marked finished whether or not the add succeeded. A failed add is logged as
                    // an error and is not retried.
                    FinishedList.Add(AddType);

                    if (AddResult == (uint)TagFileResult.TAG_ERROR_SUCCESS)
                    {
                        log.AddLogWithResource(BaseTagData.ImportLog.DataKind.DATATYPE, BaseTagData.LogList.LogKind.INFORMATION, AddType.Name, "XML_INFO_IMPORT_SUCCESS");
                        log[BaseTagData.ImportLog.DataKind.DATATYPE].SuccessCount++;
                    }
                    else
                    {
                        log.AddLog(BaseTagData.ImportLog.DataKind.DATATYPE, BaseTagData.LogList.LogKind.ERROR, AddType.Name, AddResult);
                        log[BaseTagData.ImportLog.DataKind.DATATYPE].ErrorCount++;
                    }
                }
            }
            return FinishedList.Count - PreCount;
        }
        #endregion

        #region PGNDATFile
        /// <summary>
        /// Reads PreDefinedPGN.dat from the folder of the assembly that holds this class's runtime
        /// type. Returns false if the file fails to open; otherwise returns the result of building
        /// the predefined PGN type and tag lists.
        /// </summary>
        public bool LoadPGNDATFile()
        {
            System.Reflection.Assembly ass = System.Reflection.Assembly.GetAssembly((this.GetType()));

            // The directory separator is appended explicitly because the file name is simply
            // concatenated to the path.
            string szPATH = string.Format("{0}{1}", Path.GetDirectoryName(ass.Location), Path.DirectorySeparatorChar);
            szPATH += "PreDefinedPGN.dat";

            SAEJ1939_ImportHandler handler = new SAEJ1939_ImportHandler(null, this, szPATH);

            if (handler.Open() != (int)BaseTagData.TagFile.ParseResult.PASS)
                return false;

            // On this path both list fields are assigned whatever the builder outputs, even when
            // it returns false.
            return handler.BuildPGNPreDefinedTable(out _PGNTypeList, out _PGNTagList);
        }
        #endregion

        #region Pre-Defined Structures

        /// <summary>
        /// The order matters. The structure INTERNAL_REG names BYTE[0..78] and STRING(16) as member
        /// types, and those are only resolvable by type number once they have been added earlier in
        /// this loop.
        /// </summary>
        public static string[] PreDefinedStuctureNames = { "BYTE[0..78]", "STRING(16)", "INTERNAL_REG" };

        /// <summary>
        /// Each name is classified by its text. A name starting with "STRING" becomes a string
        /// type, a name containing "]" becomes an array, and any other name becomes a structure.
        /// The type is built from the matching PreDefinedStructureMembers row and added without
        /// overwrite. The method then adds the tag "999_0" of type INTERNAL_REG.
        /// </summary>
        public void SetDefaultPreDefinedDataTypes()
        {
            for (int Siterator = 0; Siterator < PreDefinedStuctureNames.Length; Siterator++)
            {
                BaseTagData.TagDataType NewType = null;

                NewType = NewTagDataTypeHelper();
                NewType.Name = PreDefinedStuctureNames[Siterator];

                //Base Type!!
                if (PreDefinedStuctureNames[Siterator].Length >= 6 &&
                    PreDefinedStuctureNames[Siterator].Substring(0, 6) == "STRING")
                {
                    // For STRING(16) the row holds "16", so DataSize = 16 * 8 = 128.
                    NewType.Type = (uint)BaseTagData.TagDataType.TypeID.STRING;
                    NewType.DataSize = uint.Parse(PreDefinedStructureMembers[Siterator][0]) * 8;
                }

                else if (PreDefinedStuctureNames[Siterator].IndexOf(']') != -1)//Array
                {
                    // For BYTE[0..78] the row holds {"BYTE", "0", "78"}. This yields one dimension
                    // from 0 to 78, with the base type number and name resolved through "BYTE".
                    NewType.Type = (uint)BaseTagData.TagDataType.TypeID.ARRAY;

                    BaseTagData.ArrayInfo Info = NewType.CreateSubInfo(BaseTagData.TagDataType.TypeID.ARRAY) as BaseTagData.ArrayInfo;
                    Info.BaseType = GetDataTypeNo(PreDefinedStructureMembers[Siterator][0]);
                    Info.BaseTypeName = GetDataTypeName(Info.BaseType);

                    BaseTagData.ArrayInfo.DimensionInfo Dim = new BaseTagData.ArrayInfo.DimensionInfo();
                    Dim.LowerBound = int.Parse(PreDefinedStructureMembers[Siterator][1]);
                    Dim.UpperBound = int.Parse(PreDefinedStructureMembers[Siterator][2]);
                    Info.DimensionList.Add(Dim);

                    NewType.SubInfo = Info;
                }

                else//Structure
                {
                    // Reached for INTERNAL_REG. Its AdditionalInfo is set to 0 and its members are
                    // built from the row's triples.
                    NewType.Type = (uint)BaseTagData.TagDataType.TypeID.STRUCTURE;

                    BaseTagData.StructureInfo Info = NewType.CreateSubInfo(BaseTagData.TagDataType.TypeID.STRUCTURE) as BaseTagData.StructureInfo;
                    Info.AdditionalInfo = 0;
                    ArrayList List = new ArrayList();

                    // The INTERNAL_REG row has 75 strings, which gives 25 members. The first is
                    // named "ARRAY" and has type BYTE[0..78], which is exactly the leading member
                    // IsValidDataType demands. Members "0" to "23" follow, and their numeric names
                    // are what CreateDriverExtraTagData parses as SPN numbers.
                    for (int i = 0; i < PreDefinedStructureMembers[Siterator].Length; i += 3)
                    {
                        BaseTagData.TagInfo Member = NewTagInfoHelper();
                        Member.Name = PreDefinedStructureMembers[Siterator][i];
                        Member.TypeName = PreDefinedStructureMembers[Siterator][i + 1];
                        // Resolves the type by name, which works only for types already
                        // registered, such as BYTE or the types added earlier in this loop.
                        Member.Type = GetDataTypeNo(Member.TypeName);
                        Member.Comment = PreDefinedStructureMembers[Siterator][i + 2];
                        Member.SetCommentFlag();
                        List.Add(Member);
                    }

                    Info.MemberList = List;
                    NewType.SubInfo = Info;
                }
                // Added without overwrite. A type that already exists under the same name is
                // handled by the base class's duplicate rule.
                AddTagDataType(NewType, GetAddressInfoList(NewType), false);
            }

            //Add Pre-Defined Tag
            BaseTagData.TagInfo PreDefinedTag = NewTagInfoHelper();
            // CreateDriverExtraTagData parses the text after the first '_' as the PGN. For this
            // name that is "0", so PGN 0.
            PreDefinedTag.Name = "999_0";
            PreDefinedTag.TypeName = "INTERNAL_REG";
            PreDefinedTag.Type = GetDataTypeNo(PreDefinedTag.TypeName);
            PreDefinedTag.Comment = "Internal Register Area";
            PreDefinedTag.SetCommentFlag();
            // Adds the tag with true passed as the second argument, the same flag that
            // IsValidTagInfo uses to allow a duplicate hash key.
            AddTagInfo(PreDefinedTag, true);
        }

        #endregion

        /// <summary>
        /// On first use, copies DriverAPIs into _DrvAPIs and returns that cached value afterwards.
        /// If DriverAPIs was null at the time, it is read again on the next call.
        /// </summary>
        private BradeVel.BaseClasses.EditDriver.IDriverAPIs GetDriverAPIs()
        {
            if (_DrvAPIs == null)
                _DrvAPIs = DriverAPIs;
            return (_DrvAPIs);
        }

        #region Build ExtraTagData

        /// <summary>
        /// Makes two passes over the user-defined tags. The first counts TX and RX PGNs and their
        /// SPNs to size the output. The second writes the header, then all TX PGN records with
        /// their SPN records, then all RX records. A tag flagged for both lists appears in both
        /// sections.
        /// </summary>
        public void CreateDriverExtraTagData(out byte[] ExtraTagData)
        {
            int ExtraTagData_Size = EXTRATAGDATA_HEADER_LEN;

            int TXCount = 0;
            int RXCount = 0;

            int TX_SPNCount = 0;
            int RX_SPNCount = 0;

            // Sizing pass. Each tag's SPN count is its structure member count minus the leading
            // ARRAY member.
            foreach (BaseTagData.TagInfo TagInfo in TagUdefType)
            {
                // A tag's Type number minus 41 is its position in DataTypes, so Type 41 maps to
                // DataTypes[0]. Each of the three loops over TagUdefType uses the same mapping.
                int DataTypeIndex = (int)TagInfo.Type - 41;//0; base index
                BaseTagData.TagDataType SAE_DataType = (BaseTagData.TagDataType)(DataTypes[DataTypeIndex]);

                //TX List
                if (SAEJ1939_TAG_Def.GetTXList(TagInfo))
                {
                    if (SAE_DataType.MemberList.Count > 1)
                    {
                        TX_SPNCount += (SAE_DataType.MemberList.Count - 1);
                    }

                    ++TXCount;
                }

                //RX List
                if (SAEJ1939_TAG_Def.GetRXList(TagInfo))
                {
                    if (SAE_DataType.MemberList.Count > 1)
                    {
                        RX_SPNCount += (SAE_DataType.MemberList.Count - 1);
                    }

                    ++RXCount;
                }
            }

            // For example, 2 TX PGNs with 3 and 5 SPNs give 2 * 16 + 8 * 32 = 288. One RX PGN with
            // 1 SPN gives 16 + 32 = 48. With the 16-byte header the array is 352 bytes.
            int TX_SPNDataSize = TXCount * EXTRATAGDATA_PGN_LEN + TX_SPNCount * EXTRATAGDATA_SPN_LEN;
            int RX_SPNDataSize = RXCount * EXTRATAGDATA_PGN_LEN + RX_SPNCount * EXTRATAGDATA_SPN_LEN;

            if ((TX_SPNDataSize + RX_SPNDataSize) > (int.MaxValue))
            {
                ExtraTagData = null;
                return;
            }

            // Computed from the same tag set, and written as the second header field.
            ushort DRAMDataSize = CalculateDRAMDataSize();

            ExtraTagData_Size += (TX_SPNDataSize + RX_SPNDataSize);

            // The MemoryStream wraps this fixed array and cannot grow. Writing more bytes than
            // were counted throws, and writing fewer leaves trailing zeros.
            ExtraTagData = new byte[ExtraTagData_Size];
            MemoryStream ms = new MemoryStream(ExtraTagData);
            BinaryWriter Writer = new BinaryWriter(ms);

            //Fill Heading
            Writer.Write(EXTRATAGDATA_VERSION);
            // The header fields follow in the order LoadConversionData reads them. The two data
            // sizes are truncated to 16 bits when written.
            Writer.Write(DRAMDataSize);
            Writer.Write((ushort)TXCount);
            Writer.Write((ushort)TX_SPNDataSize);
            Writer.Write((ushort)RXCount);
            Writer.Write((ushort)RX_SPNDataSize);
            // Two reserved zero words complete the 16-byte header.
            Writer.Write((ushort)0);
            Writer.Write((ushort)0);

            //Write TX Tags
            foreach (BaseTagData.TagInfo TagInfo in TagUdefType)
            {
                int DataTypeIndex = (int)TagInfo.Type - 41;//0; base index
                BaseTagData.TagDataType SAE_DataType = (BaseTagData.TagDataType)(DataTypes[DataTypeIndex]);

                // Drops the leading ARRAY member from the count. This matches the sizing pass,
                // because a type with one member gives 0 in both places.
                ushort SPNCount = (ushort)(SAE_DataType.MemberList.Count);
                if (SPNCount > 0) SPNCount--;

                //TX List
                if (SAEJ1939_TAG_Def.GetTXList(TagInfo))
                {
                    // The PGN is the numeric text after the first '_' in the tag name. "999_0"
                    // gives 0. A name with no '_' is parsed whole, and any non-numeric remainder
                    // makes uint.Parse throw.
                    uint PGN = uint.Parse(TagInfo.Name.Substring(TagInfo.Name.IndexOf('_') + 1));

                    Writer.Write(PGN);
                    Writer.Write(SAEJ1939_TAG_Def.GetPGNLength(TagInfo));
                    Writer.Write((byte)SAEJ1939_TAG_Def.GetAddress(TagInfo));
                    Writer.Write((byte)SAEJ1939_TAG_Def.GetPriority(TagInfo));
                    Writer.Write((ushort)SAEJ1939_TAG_Def.GetCycle(TagInfo));
                    Writer.Write(SPNCount);
                    // Flag bits come from the tag's settings: 0x01 for the RMW flag, 0x02 for the
                    // RR flag and 0x04 for the receive cycle rate check. The three zero bytes that
                    // follow pad the record to 16 bytes.
                    byte Flag = 0;
                    if (SAEJ1939_TAG_Def.GetRMWFlag(TagInfo))
                    {
                        Flag |= 0x01;
                    }
                    if (SAEJ1939_TAG_Def.GetRRFlag(TagInfo))
                    {
                        Flag |= 0x02;
                    }
                    if (SAEJ1939_TAG_Def.GetCheckRCycleRateFlag(TagInfo))
                    {
                        Flag |= 0x04;
                    }

                    Writer.Write(Flag);
                    Writer.Write((byte)0);
                    Writer.Write((byte)0);
                    Writer.Write((byte)0);

                    foreach (BaseTagData.TagInfo Member in SAE_DataType.MemberList)
                    {
                        // The ARRAY member is skipped, so the number of SPN records written equals
                        // the SPNCount in the PGN record.
                        if (Member.Name == "ARRAY") continue;

                        // Every other member name must be a decimal number, because it is written
                        // as the SPN number.
                        uint Num = uint.Parse(Member.Name);

                        Writer.Write(Num);
                        Writer.Write(SAEJ1939_TAG_Def.GetSPNLength(Member));
                        Writer.Write((ushort)SAEJ1939_TAG_Def.GetOffset(Member));

                        // This flag comes from the member's own conversion flag, not from
                        // ConversionInfo.Enabled. LoadConversionData later turns its bit 0x01 back
                        // into Enabled.
                        byte SPN_Flag = SAEJ1939_TAG_Def.GetConversionFlag(Member) ? (byte)0x1 : (byte)0x0;
                        Writer.Write(SPN_Flag);
                        Writer.Write((byte)0);
                        Writer.Write((byte)0);
                        Writer.Write((byte)0);

                        //Write Conversion Data
                        string key = PGN.ToString() + "." + Num.ToString();
                        // The key is built the same way as in LoadConversionData. So a PGN and SPN
                        // pair that was loaded earlier keeps its conversion values on re-export.
                        if (_ConversionData.ContainsKey(key))
                        {
                            ConversionInfo Info = (ConversionInfo)_ConversionData[key];

                            Writer.Write(Info.RawDataType);
                            Writer.Write(Info.ScaledDataType);
                            // A REAL scaled type writes the four float values, and any other type
                            // writes the four B values. LoadConversionData makes the same choice
                            // when reading, so the two branches must stay in step.
                            if (Info.ScaledDataType == (ushort)SAEJ1939_TAG_Def.ScaledDataType.REAL)
                            {
                                Writer.Write((float)Info.ScalingF);
                                Writer.Write((float)Info.OffsetF);
                                Writer.Write((float)Info.RangeMinF);
                                Writer.Write((float)Info.RangeMaxF);
                            }
                            else
                            {
                                Writer.Write(Info.ScalingB);
                                Writer.Write(Info.OffsetB);
                                Writer.Write(Info.RangeMinB);
                                Writer.Write(Info.RangeMaxB);
                            }
                            
                        }
                        else
                        {
                            // With no stored entry, the 20 conversion bytes are written as zeros.
                            // That reads back as raw and scaled type 0 with integer values of 0.
                            Writer.Write((ushort)0);
                            Writer.Write((ushort)0);
                            Writer.Write((uint)0);
                            Writer.Write((uint)0);
                            Writer.Write((uint)0);
                            Writer.Write((uint)0);
                        }
                    }
                }
            }



            //Write RX Tags
            foreach (BaseTagData.TagInfo TagInfo in TagUdefType)
            {
                // RX pass. It writes the same record layout as the TX pass, for tags whose RX flag
                // is set.
                int DataTypeIndex = (int)TagInfo.Type - 41;//0; base index
                BaseTagData.TagDataType SAE_DataType = (BaseTagData.TagDataType)(DataTypes[DataTypeIndex]);

                ushort SPNCount = (ushort)(SAE_DataType.MemberList.Count);
                if (SPNCount > 0) SPNCount--;

                //RX List
                if (SAEJ1939_TAG_Def.GetRXList(TagInfo))
                {
                    uint PGN = uint.Parse(TagInfo.Name.Substring(TagInfo.Name.IndexOf('_') + 1));

                    Writer.Write(PGN);
                    Writer.Write(SAEJ1939_TAG_Def.GetPGNLength(TagInfo));
                    Writer.Write((byte)SAEJ1939_TAG_Def.GetAddress(TagInfo));
                    Writer.Write((byte)SAEJ1939_TAG_Def.GetPriority(TagInfo));
                    Writer.Write((ushort)SAEJ1939_TAG_Def.GetCycle(TagInfo));
                    Writer.Write(SPNCount);

                    byte Flag = 0;
                    if (SAEJ1939_TAG_Def.GetRMWFlag(TagInfo))
                    {
                        Flag |= 0x01;
                    }
                    if (SAEJ1939_TAG_Def.GetRRFlag(TagInfo))
                    {
                        Flag |= 0x02;
                    }
                    if (SAEJ1939_TAG_Def.GetCheckRCycleRateFlag(TagInfo))
                    {
                        Flag |= 0x04;
                    }

                    Writer.Write(Flag);
                    Writer.Write((byte)0);
                    Writer.Write((byte)0);
                    Writer.Write((byte)0);

                    foreach (BaseTagData.TagInfo Member in SAE_DataType.MemberList)
                    {
                        if (Member.Name == "ARRAY") continue;

                        uint Num = uint.Parse(Member.Name);

                        Writer.Write(Num);
                        Writer.Write(SAEJ1939_TAG_Def.GetSPNLength(Member));
                        Writer.Write((ushort)SAEJ1939_TAG_Def.GetOffset(Member));

                        byte SPN_Flag = SAEJ1939_TAG_Def.GetConversionFlag(Member) ? (byte)0x1 : (byte)0x0;
                        Writer.Write(SPN_Flag);
                        Writer.Write((byte)0);
                        Writer.Write((byte)0);
                        Writer.Write((byte)0);

                        //Write Conversion Data
                        string key = PGN.ToString() + "." + Num.ToString();
                        if (_ConversionData.ContainsKey(key))
                        {
                            ConversionInfo Info = (ConversionInfo)_ConversionData[key];

                            Writer.Write(Info.RawDataType);
                            Writer.Write(Info.ScaledDataType);
                            if (Info.ScaledDataType == (ushort)SAEJ1939_TAG_Def.ScaledDataType.REAL)
                            {
                                Writer.Write((float)Info.ScalingF);
                                Writer.Write((float)Info.OffsetF);
                                Writer.Write((float)Info.RangeMinF);
                                Writer.Write((float)Info.RangeMaxF);
                            }
                            else
                            {
                                Writer.Write(Info.ScalingB);
                                Writer.Write(Info.OffsetB);
                                Writer.Write(Info.RangeMinB);
                                Writer.Write(Info.RangeMaxB);
                            }
                        }
                        else
                        {
                            Writer.Write((ushort)0);
                            Writer.Write((ushort)0);
                            Writer.Write((uint)0);
                            Writer.Write((uint)0);
                            Writer.Write((uint)0);
                            Writer.Write((uint)0);
                        }
                    }
                }
            }

            // Closing the writer also closes the MemoryStream. The caller's byte array is still
            // valid after that.
            Writer.Flush();
            Writer.Close();
        }

        /// <summary>
        /// This function is used for load the previous differential conversion information
        /// </summary>
        public void LoadConversionData()
        {
            // Rebuilds _ConversionData from the block CreateDriverExtraTagData produced. A missing
            // block, or one shorter than the header, leaves the table empty.
            if (_DriverTagData.DriverExtraInfo == null)
                return;

            if (_DriverTagData.DriverExtraInfo.Length < EXTRATAGDATA_HEADER_LEN)
                return;

            MemoryStream ms = new MemoryStream(_DriverTagData.DriverExtraInfo);
            BinaryReader reader = new BinaryReader(ms);

            reader.ReadUInt16(); //version
            reader.ReadUInt16(); //DRAM Data Size
            ushort TXPGNCount = reader.ReadUInt16();
            ushort TXSPNDataSize = reader.ReadUInt16();
            ushort RXPGNCount = reader.ReadUInt16();
            ushort RXSPNDataSize = reader.ReadUInt16();
            reader.ReadInt16(); //reserved area
            reader.ReadInt16(); //reserved area

            // The header's two data sizes plus 16 give the length needed. A block shorter than
            // that is ignored as a whole before any record is read.
            int tagLen = EXTRATAGDATA_HEADER_LEN + (TXSPNDataSize + RXSPNDataSize);

            if (_DriverTagData.DriverExtraInfo.Length < tagLen)
                return;

            // Pass 0 reads the TX records and pass 1 the RX records, in the order they were
            // written.
            for (int i = 0; i < 2; i++)
            {
                int pgnCount = (i == 0) ? TXPGNCount : RXPGNCount;

                for (int k = 0; k < pgnCount; k++)
                {
                    uint PGN = reader.ReadUInt32(); //PGN
                    reader.ReadUInt16(); //PGN Length
                    reader.ReadByte(); //Address
                    reader.ReadByte(); //Priority
                    reader.ReadUInt16(); //Cycle
                    ushort SPNCount = reader.ReadUInt16(); //SPN Count
                    // These four bytes are the PGN flag byte and its three zero bytes, read as one
                    // value and discarded.
                    reader.ReadInt32(); //Reserved

                    for (int m = 0; m < SPNCount; m++)
                    {
                        uint SPN = reader.ReadUInt32();
                        reader.ReadUInt16(); //SPN Length
                        reader.ReadUInt16(); //SPN Offset
                        byte Flag = reader.ReadByte();
                        reader.ReadByte(); //unused
                        reader.ReadByte(); //unused
                        reader.ReadByte(); //unused

                        //Conversion Info
                        ConversionInfo Info = new ConversionInfo();

                        // Only bit 0x01 of the SPN flag is used, and it becomes Enabled.
                        Info.Enabled = ((Flag & 0x01) == 0x01) ? true : false;
                        Info.RawDataType = reader.ReadUInt16(); //Raw Data Type
                        Info.ScaledDataType = reader.ReadUInt16(); ;

                        // The REAL check decides between four floats and four 32-bit integers,
                        // just as the writer did. Either way the record is 32 bytes.
                        if (Info.ScaledDataType == (ushort)SAEJ1939_TAG_Def.ScaledDataType.REAL)
                        {
                            Info.ScalingF = reader.ReadSingle(); //Scaling 
                            Info.OffsetF = reader.ReadSingle(); //Offset
                            Info.RangeMinF = reader.ReadSingle();//RangeMin
                            Info.RangeMaxF = reader.ReadSingle();//RangeMax
                        }
                        else
                        {
                            Info.ScalingB = reader.ReadInt32(); //Scaling 
                            Info.OffsetB = reader.ReadInt32(); //Offset
                            Info.RangeMinB = reader.ReadInt32();//RangeMin
                            Info.RangeMaxB = reader.ReadInt32();//RangeMax
                        }


                        string key = PGN.ToString() + "." + SPN.ToString();

                        // The first entry for a key wins. When a PGN and SPN pair appears in both
                        // lists, the TX values are kept.
                        if (!_ConversionData.ContainsKey(key))
                        {
                            _ConversionData[key] = Info;
                        }
                    }
                }
            }
        }

        //calculate the DRAM Data Size
        public ushort CalculateDRAMDataSize()
        {
            // Adds the PGN length of each user-defined tag in the TX list and again if it is in
            // the RX list, so a tag in both lists counts twice. If the next addition would pass
            // 65535, the sum so far is returned: 65500 plus a length of 100 gives 65500.
            ushort Size = 0;

            foreach (BaseTagData.TagInfo TagInfo in TagUdefType)
            {
                int DataTypeIndex = (int)TagInfo.Type - 41;//0; base index
                BaseTagData.TagDataType SAE_DataType = (BaseTagData.TagDataType)(DataTypes[DataTypeIndex]);

                // One length is read per tag and used for both lists.
                ushort PGNBytesLen = SAEJ1939_TAG_Def.GetPGNLength(TagInfo);

                //TX List
                if (SAEJ1939_TAG_Def.GetTXList(TagInfo))
                {
                    //DRAM Data Size
                    if ((Size + PGNBytesLen) > ushort.MaxValue)
                        return Size;

                    Size += PGNBytesLen;
                }

                //RX List
                if (SAEJ1939_TAG_Def.GetRXList(TagInfo))
                {
                    //DRAM Data Size
                    if ((Size + PGNBytesLen) > ushort.MaxValue)
                        return Size;
                    Size += PGNBytesLen;

                }
            }

            return Size;
        }

        #endregion
        #region Non-Supported DataTypes

        /// <summary>
        /// Matched exactly and case-sensitively: "lreal" is not treated as non-supported.
        /// </summary>
        public static string[] NonSupportedDataTypes = { "POINTER", "LREAL", "WSTRING" };

        public static bool IsNonSupportedDataType(string DataTypeName)
        {
            foreach (string strName in NonSupportedDataTypes)
            {
                if (DataTypeName == strName)
                {
                    return (true);
                }
            }
            return (false);
        }
        #endregion

        #region Remove with linkage stuff
        /// <summary>
        /// Refuses base types and types still in use. The linked type names are collected before
        /// the removal, because the type's definition is gone afterwards. Each linked type is then
        /// removed recursively, and each of those calls repeats the in-use check, so a child still
        /// used elsewhere is kept. The return value reports only the top-level removal.
        /// </summary>
        public bool RemoveTagDataTypeIncludingFollowers(string typeName)
        {
            bool bRet = false;

            if (IsBaseDataType(typeName) || IsUsingDataType(typeName))
                return false;

            ArrayList linkageDataTypeNames = GetLinkageDataTypeName(typeName);

            // A result of 0 from RemoveDataType is treated as success. Only then are the linked
            // types visited.
            if (RemoveDataType(typeName) == 0)
            {
                bRet = true;
                foreach (string strTypeName in linkageDataTypeNames)
                {
                    RemoveTagDataTypeIncludingFollowers(strTypeName);
                }
            }
            return bRet;
        }

        /// <summary>
        /// For an array, returns its base type name if that is not a base type. For a structure,
        /// returns each non-base member type name, with duplicates kept. Base types, unknown names
        /// and other kinds give an empty list.
        /// </summary>
        protected ArrayList GetLinkageDataTypeName(string TypeName)
        {
            ArrayList TypeList = new ArrayList();

            if (IsBaseDataType(TypeName)) //if TypeName is basic type, return empty arraylist
            {
                return TypeList;
            }

            BaseTagData.TagDataType type = GetUserDefinedDataType(TypeName);

            if (type == null) //not found, maybe user input something wrong with type, return empty arraylist
            {
                return TypeList;
            }

            switch ((BaseTagData.TagDataType.TypeID)type.Type) //User defined datatype will be either array or structure
            {
                case BaseTagData.TagDataType.TypeID.ARRAY: //get base type from array
                    String ArrayBaseTypeName = GetDataTypeName(type.BaseType);

                    if (!IsBaseDataType(ArrayBaseTypeName))
                    {
                        TypeList.Add(ArrayBaseTypeName);
                    }
                    break;
                case BaseTagData.TagDataType.TypeID.STRUCTURE: //get member type from structure
                    if (type.MemberList != null)
                    {
                        foreach (BaseTagData.TagInfo Tag in type.MemberList)
                        {
                            if (!IsBaseDataType(Tag.TypeName))
                            {
                                TypeList.Add(Tag.TypeName);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }

            return TypeList;
        }




        /// <summary>
        /// Null gives false. Otherwise the tag is removed by its hash key and the result of
        /// RemoveTagInfo is returned.
        /// </summary>
        public bool RemoveTagInfoIncludeLinkageDataType(BaseTagData.TagInfo tagInfo)
        {
            if (tagInfo == null)
                return false;

            bool bRet = RemoveTagInfo(tagInfo.HashKey);

            return bRet;
        }

        #endregion

        #region MergeExtraTagPLCInfo

        /// <summary>
        /// This function is used for merge a tag into project
        /// </summary>
        /// <param name="AddressList"></param>
        /// <param name="Data"></param>
        public override uint MergeExtraTagPLCInfo(string[] AddressList, byte[] Data)
        {
            // Ignores both arguments and returns uint.MaxValue.
            return uint.MaxValue;
        }

        #endregion
    }
}
