/*
 * Reads a tab-separated table of parameter groups and their SPNs, checks its header, then turns
 * each run of consecutive supported rows that share a PGN into one structure data type and one PGN
 * tag. Open must succeed first: it loads the file into _ImportedPGNTable and records each required
 * column's ordinal, and both builders read rows only through those ordinals.
 * BuildPGNPreDefinedTable registers string types straight into the tag file. GetAnalyzeData
 * instead collects new array and string types in the returned list and in _ImportDataTypeList, and
 * it also writes a log and drives the progress dialog. Both builders add scaling entries to the
 * tag file's _ConversionData.
 */
namespace BradeVel.Drivers.SAEJ1939.TagData {
	using System;
	using System.Drawing;
	using System.Collections;
	using System.Windows.Forms;
	using System.Data;
	using System.Text.RegularExpressions;
	using System.IO;
	
	using BradeVel.BaseClasses.EditDriver.TagData;
	using BradeVel.BaseClasses.EditDriver.TagData.Form;
	
	/// <summary>
	/// Imports a parameter group table into a SAEJ1939_TagFile and exposes the analysis counter to
	/// the progress dialog.
	/// </summary>
	public class SAEJ1939_ImportHandler : ICounterOwner {
		private SAEJ1939_TagFile _TagFile;
		
		/// <summary>
		/// These column ordinals start as a fixed 0 to 14 layout, but Open overwrites every one of
		/// them from the header names, so the column order in the file does not matter.
		/// </summary>
		private int _PGNIndex;
		private int _AcronymIndex = 1;
		private int _DescriptionIndex = 2;
		private int _PGNLengthIndex = 3;
		private int _PriorityIndex = 4;
		private int _CycleRateIndex = 5;
		private int _SupportIndex = 6;
		private int _SPNIndex = 7;
		private int _SPNNameIndex = 8;
		private int _SPNLengthIndex = 9;
		private int _SPNSizeIndex = 10;
		private int _SPNOffsetIndex = 11;
		private int _OffsetIndex = 12;
		private int _ScalingIndex = 13;
		private int _RangeIndex = 14;

		protected Counter _AnalyzeCounter;
		/// <summary>
		/// Stays null until GetAnalyzeData creates a new counter, and each call replaces it.
		/// </summary>
		Counter ICounterOwner.Counter {
			get { return _AnalyzeCounter; }
		}

		/// <summary>
		/// Created fresh on each GetAnalyzeData call and returned to the caller.
		/// </summary>
		private ImportLog _importLog;
		private TagDataProgressForm _ProgressDlg;

		private string _filepath;

		/// <summary>
		/// Every column is a string column named after the header text with double quotes removed.
		/// </summary>
		private DataTable _ImportedPGNTable;
		/// <summary>
		/// Maps a type name to the TagDataType that GetAnalyzeData created for it. It is kept for
		/// the handler's lifetime, so a type made in one call is not made again in a later call.
		/// </summary>
		private Hashtable _ImportDataTypeList;


		/// <summary>
		/// Null arguments simply leave the matching fields unset. GetAnalyzeData calls the dialog
		/// without a check, so it needs a dialog to have been given here.
		/// </summary>
		public SAEJ1939_ImportHandler( TagDataProgressForm progDlg,  SAEJ1939_TagFile File, string filepath ) {
			if ( progDlg != null )
			{
				this._ProgressDlg = progDlg;
			}

			if ( File != null )
			{
				this._TagFile = File;
			}

			this._filepath = filepath;

			_ImportDataTypeList = new Hashtable();
			
		}

		/// <summary>
		/// Returns 0 on success, or -1 if the file cannot be read or parsed, or if any of the 15
		/// required headers is missing.
		/// </summary>
		public int Open() {
			int nReturn = ImportCSVFile(this._filepath, out this._ImportedPGNTable);

			if(nReturn != 0) return nReturn;

			// ImportCSVFile accepts at most 15 columns, and duplicate header names make it fail.
			// Passing this check therefore means the header holds exactly these 15 distinct names,
			// in any order.
			if(this._ImportedPGNTable.Columns.Contains("PGN") == false || this._ImportedPGNTable.Columns.Contains("Acronym") == false || this._ImportedPGNTable.Columns.Contains("Parameter Group Label") == false
				|| this._ImportedPGNTable.Columns.Contains("PGN Data Length") == false || this._ImportedPGNTable.Columns.Contains("Default Priority") == false || this._ImportedPGNTable.Columns.Contains("Transmission Rate") == false
				|| this._ImportedPGNTable.Columns.Contains("Support") == false
				|| this._ImportedPGNTable.Columns.Contains("SPN") == false || this._ImportedPGNTable.Columns.Contains("SPN Name") == false || this._ImportedPGNTable.Columns.Contains("SPN Length") == false
				|| this._ImportedPGNTable.Columns.Contains("SPN Size") == false || this._ImportedPGNTable.Columns.Contains("SPN Position in PGN") == false
				|| this._ImportedPGNTable.Columns.Contains("Offset") == false || this._ImportedPGNTable.Columns.Contains("Resolution") == false || this._ImportedPGNTable.Columns.Contains("Data Range") == false)
				return -1;

			this._PGNIndex = this._ImportedPGNTable.Columns["PGN"].Ordinal;
			this._AcronymIndex = this._ImportedPGNTable.Columns["Acronym"].Ordinal;
			this._DescriptionIndex = this._ImportedPGNTable.Columns["Parameter Group Label"].Ordinal;
			this._PGNLengthIndex = this._ImportedPGNTable.Columns["PGN Data Length"].Ordinal;
			this._PriorityIndex = this._ImportedPGNTable.Columns["Default Priority"].Ordinal;
			this._CycleRateIndex = this._ImportedPGNTable.Columns["Transmission Rate"].Ordinal;
			this._SupportIndex = this._ImportedPGNTable.Columns["Support"].Ordinal;
			this._SPNIndex = this._ImportedPGNTable.Columns["SPN"].Ordinal;
			this._SPNNameIndex = this._ImportedPGNTable.Columns["SPN Name"].Ordinal;
			this._SPNLengthIndex = this._ImportedPGNTable.Columns["SPN Length"].Ordinal;
			this._SPNSizeIndex = this._ImportedPGNTable.Columns["SPN Size"].Ordinal;
			this._SPNOffsetIndex = this._ImportedPGNTable.Columns["SPN Position in PGN"].Ordinal;
			this._OffsetIndex = this._ImportedPGNTable.Columns["Offset"].Ordinal;
			this._ScalingIndex = this._ImportedPGNTable.Columns["Resolution"].Ordinal;
			this._RangeIndex = this._ImportedPGNTable.Columns["Data Range"].Ordinal;
		
			return 0;
		}

		/// <summary>
		/// Returns false if any exception occurs, such as a PGN cell that is not an integer. The
		/// output lists then hold only the groups built before the failure.
		/// </summary>
		public bool BuildPGNPreDefinedTable(out ArrayList PGNTypeList, out ArrayList PGNTagList) {
			PGNTypeList = new ArrayList();
			PGNTagList = new ArrayList();
			
			try {
				for(int Row=0; Row<this._ImportedPGNTable.Rows.Count; Row++) {
					DataRow thisRow = this._ImportedPGNTable.Rows[Row];

					// Only rows whose Support cell is exactly "YES" are used; the comparison is
					// case-sensitive.
					if(thisRow.ItemArray[this._SupportIndex].ToString() != "YES")
						continue;

					int PGN, PGNLength, Priority, CycleRate;
					PGN = int.Parse(thisRow.ItemArray[this._PGNIndex].ToString());

					// An unreadable length falls back to 8 bytes. The range 1 to 1785 is 255 × 7,
					// and a row outside it is skipped, not corrected.
					try { PGNLength = int.Parse(thisRow.ItemArray[this._PGNLengthIndex].ToString()); }
					catch { PGNLength = 8; }
					if(PGNLength < 1 || PGNLength > 255*7)	//max
						continue;

					// An unreadable priority becomes 7. Values outside 0 to 7 skip the row.
					try { Priority = int.Parse(thisRow.ItemArray[this._PriorityIndex].ToString()); }
					catch { Priority = 7; }
					if(Priority < 0 || Priority > 7)	//범위
						continue;

					// An unreadable cycle rate becomes 5. The value must fit 1 to 65535.
					try { CycleRate = int.Parse(thisRow.ItemArray[this._CycleRateIndex].ToString()); }
					catch { CycleRate = 5; }
					if(CycleRate < 1 || CycleRate > 65535)	//범위
						continue;

					String AcronymStr = thisRow.ItemArray[this._AcronymIndex].ToString();
					// The tag is named with the raw PGN text. GetAnalyzeData instead adds a "0_"
					// prefix.
					TagInfo PGNTagInfo = this._TagFile.NewTagInfoHelper();
					PGNTagInfo.Name = thisRow.ItemArray[this._PGNIndex].ToString();
					PGNTagInfo.TypeName = AcronymStr;
					PGNTagInfo.Comment = thisRow.ItemArray[this._DescriptionIndex].ToString();
					PGNTagInfo.SetCommentFlag();
					SAEJ1939_TAG_Def.SetPriority(PGNTagInfo, (uint)Priority);
					SAEJ1939_TAG_Def.SetCycle(PGNTagInfo, (uint)CycleRate);
					SAEJ1939_TAG_Def.SetPGNLength(PGNTagInfo, (ushort)PGNLength);
					PGNTagList.Add(PGNTagInfo);
					
					TagDataType PGNDataType = this._TagFile.NewTagDataTypeHelper();
					PGNDataType.Type = (uint)TagDataType.TypeID.Structure;
					PGNDataType.Name = AcronymStr;
					StructureInfo PGNSubInfo = PGNDataType.CreateSubInfo(TagDataType.TypeID.Structure) as StructureInfo;
					// AdditionalInfo stores the byte length of the group.
					PGNSubInfo.AdditionalInfo = (ushort)PGNLength;
					ArrayList TransMemberList = new ArrayList();

					// The first member always covers the whole payload as bytes. For example, a
					// length of 8 gives the type name "BYTE[0..7]".
					TagInfo TaginfoMember = this._TagFile.NewTagInfoHelper(); 
					TaginfoMember.Name = "ARRAY";
					TaginfoMember.TypeName = "BYTE[0.." + (PGNLength-1).ToString() + "]";
					TaginfoMember.Type = (uint)TagDataType.TypeID.Array;
					TransMemberList.Add(TaginfoMember);

					// The group's first row is handled here too. The loop then takes in the
					// following rows only while they carry the same PGN, so rows of one PGN that
					// are not next to each other become separate structures.
					do {
						if(thisRow.ItemArray[this._SupportIndex].ToString() == "YES") {
							TagInfo SPNMember = this._TagFile.NewTagInfoHelper();
							SPNMember.Name = thisRow.ItemArray[this._SPNIndex].ToString();
							// The SPN Size cell is used as the member's type name. "STRING" is
							// special-cased; any other text goes to GetBaseDataTypeID.
							SPNMember.TypeName = thisRow.ItemArray[this._SPNSizeIndex].ToString();
							if(SPNMember.TypeName == "STRING")
								SPNMember.Type = (uint)TagDataType.TypeID.String;
							else
								SPNMember.Type = (uint)TagDataType.GetBaseDataTypeID(SPNMember.TypeName, true);
							
							bool bSPNBitType;
							ushort SPNLength;
							// Byte lengths are turned into bits. For example, "2 bytes" gives 16,
							// and "4 bits" stays 4.
							bool bSPNLengthInfo = GetSPNLengthInfo(thisRow.ItemArray[this._SPNLengthIndex].ToString(), out bSPNBitType, out SPNLength);
							if(bSPNBitType == false) SPNLength *= 8;
							uint SPNOffset;
							bool bSPNOffset = GetSPNOffsetInfo(thisRow.ItemArray[this._SPNOffsetIndex].ToString(), out SPNOffset);
							if(bSPNLengthInfo != false) {
								// A member is added only if its length and position both parse,
								// its SPN cell is not empty and its type is known. Otherwise the
								// row is silently left out.
								if(bSPNOffset != false && SPNMember.Name != "" && SPNMember.Type != (uint)TagDataType.TypeID.NONE) {
									SPNMember.Comment = thisRow.ItemArray[this._SPNNameIndex].ToString();
									SPNMember.SetCommentFlag();
									SAEJ1939_TAG_Def.SetConversionFlag(SPNMember, false);
									SAEJ1939_TAG_Def.SetSPNLength(SPNMember, SPNLength);
									SAEJ1939_TAG_Def.SetOffset(SPNMember, SPNOffset);
									// For example, 80 bits give "STRING(10)" with DataSize 80. The
									// type is added to the tag file if it does not exist yet, and
									// the member then takes that type's number.
									if(SPNMember.Type == (uint)TagDataType.TypeID.String) {
										ushort StringSize = (ushort)(SPNLength/8);
										SPNMember.TypeName = "STRING(" + StringSize.ToString() + ")";
										if(this._TagFile.GetDataTypeNo(SPNMember.TypeName) == 0) {
											TagDataType StringDataType = this._TagFile.NewTagDataTypeHelper();
											StringDataType.Type = (uint)TagDataType.TypeID.String;
											StringDataType.Name = SPNMember.TypeName;
											StringDataType.DataSize = (uint)(StringSize * 8);
											this._TagFile.AddTagDataType(StringDataType, this._TagFile.GetAddressInfoList(StringDataType), true);
										}
										SPNMember.Type = this._TagFile.GetDataTypeNo(SPNMember.TypeName);
									}
									TransMemberList.Add(SPNMember);

									// Entries are keyed "PGN.SPN", such as "61444.190". An
									// existing key is never overwritten.
									if(this._TagFile._ConversionData != null) {
										String ItemName = PGN.ToString() + "." + SPNMember.Name;
										if(this._TagFile._ConversionData.ContainsKey(ItemName) == false) {
											ConversionInfo SPNConvert = new ConversionInfo((TagDataType.TypeID)SPNMember.Type);
											SPNConvert.Enabled = false;
											SPNConvert.RawDataType = (ushort)SPNMember.Type;

											// Only the first word of Offset and Resolution is
											// used. From Data Range, the first and third words are
											// taken, so "0 to 250 km/h" gives 0 and 250.
											String[] strOffset = (thisRow.ItemArray[this._OffsetIndex].ToString()).Split(' ');
											String[] strResol = (thisRow.ItemArray[this._ScalingIndex].ToString()).Split(' ');
											String[] strActualRange = (thisRow.ItemArray[this._RangeIndex].ToString()).Split(' ');
											// Split always returns at least one element, so only
											// the three-word rule for the range can fail here.
											if(strOffset.Length >= 1 && strResol.Length >= 1 && strActualRange.Length >= 3) {
												if(SPNConvert.UpdateScaledDataType(strResol[0],strOffset[0],strActualRange[0],strActualRange[2])) {
													this._TagFile._ConversionData[ItemName] = SPNConvert;
												}
											}
										}
									}
								}
							}
						}

						// The next row is looked at before moving to it. After the last row of a
						// group, the outer loop's Row++ continues with the first row of the next
						// PGN.
						if(Row+1 >= this._ImportedPGNTable.Rows.Count || int.Parse(this._ImportedPGNTable.Rows[Row+1][this._PGNIndex].ToString()) != PGN)
							break;
						
						++Row;
						thisRow = this._ImportedPGNTable.Rows[Row];
					}while(PGN == int.Parse(thisRow.ItemArray[this._PGNIndex].ToString()));
	
					PGNSubInfo.MemberList = TransMemberList;
					PGNDataType.SubInfo = PGNSubInfo;
					// Packs the PGN's low 18 bits into bits 14 to 31 and the priority into bits 1
					// to 3, added onto the existing Info. For example, PGN 61444 with priority 3
					// adds 1006698502.
					PGNDataType.Info += (uint)(((PGN&0x03ffff)<<14) + ((Priority&0x07)<<1));
					PGNTypeList.Add(PGNDataType);
				}
			} catch { return false; }

			return true;
		}

		/// <summary>
		/// Expects a number followed by a unit, such as "12 bits". Any unit that does not start
		/// with "bit" is treated as bytes. Fewer than two words, or a number that does not fit a
		/// ushort, returns false.
		/// </summary>
		private bool GetSPNLengthInfo(string strSPNLength, out bool bBitType, out ushort SPNLength) {
			bBitType = false;
			SPNLength = 1;

			String[] strArr = strSPNLength.Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
			if(strArr.Length < 2) return false;

			try { SPNLength = ushort.Parse(strArr[0]); }
			catch { return false; }
			if(strArr[1].StartsWith("bit")) bBitType = true;
			
			return true;
		}

		/// <summary>
		/// Turns a 1-based position into a 0-based bit offset. The text takes one of three forms:
		/// "byte.bit", "byte-…" where only the part before the dash counts, or a plain byte number.
		/// Zero or unparsable parts return false.
		/// </summary>
		private bool GetSPNOffsetInfo(string strSPNOffset, out uint SPNOffset) {
			SPNOffset = 0;
			uint BitPos = 0;
			uint BytePos = 0;
			try {
				int PointPos = strSPNOffset.IndexOf('.');
				if(PointPos != -1) {	//bit
					BitPos = uint.Parse(strSPNOffset.Substring(PointPos+1));
					BytePos = uint.Parse(strSPNOffset.Substring(0,PointPos));
					if(BitPos < 1 || BytePos < 1)
						return false;
					--BitPos;
					--BytePos;
				}
				else if((PointPos = strSPNOffset.IndexOf('-')) != -1) {	//byte만 정의
					String Tempstr = strSPNOffset.Substring(0,PointPos);
					BytePos = uint.Parse(Tempstr);
					if(BytePos < 1)
						return false;
					--BytePos;
				}
				else {
					BytePos = uint.Parse(strSPNOffset);
					if(BytePos < 1)
						return false;
					--BytePos;
				}
			}
			catch { return false; }
			// For example, "3.5" gives (2 << 3) + 4 = 20, while "3-4" and "3" both give 16. Only
			// the low three bits of the bit number are kept.
			SPNOffset = (BytePos << 3) + (BitPos&7);
			return true;
		}

		///<summary>Analyze CSV File</summary>
		public ImportLog GetAnalyzeData(out ArrayList PGNTypeList, out ArrayList PGNTagList) {
			PGNTypeList = new ArrayList();
			PGNTagList = new ArrayList();
			
			// The progress dialog reads this counter through ICounterOwner.Counter, so it must
			// exist before SetCounterOwner is called.
			this._AnalyzeCounter = new Counter();
			this._ProgressDlg.SetCounterOwner(this);

			this._importLog = new ImportLog(ImportLog.WorkKind.Analyze, this._filepath);
			
			// Show is outside the try block, so an exception here reaches the caller and skips the
			// finally that closes the dialog.
			this._ProgressDlg.Show();
			try {
				for(int Row=0; Row<this._ImportedPGNTable.Rows.Count; Row++) {
					DataRow thisRow = this._ImportedPGNTable.Rows[Row];

					if(thisRow.ItemArray[this._SupportIndex].ToString() != "YES")
						continue;

					int PGN, PGNLength, Priority, CycleRate;
					PGN = int.Parse(thisRow.ItemArray[this._PGNIndex].ToString());

					try { PGNLength = int.Parse(thisRow.ItemArray[this._PGNLengthIndex].ToString()); }
					catch { PGNLength = 8; }
					if(PGNLength < 1 || PGNLength > 255*7)	//max
						continue;

					try { Priority = int.Parse(thisRow.ItemArray[this._PriorityIndex].ToString()); }
					catch { Priority = 7; }
					if(Priority < 0 || Priority > 7)	//범위
						continue;

					try { CycleRate = int.Parse(thisRow.ItemArray[this._CycleRateIndex].ToString()); }
					catch { CycleRate = 5; }
					if(CycleRate < 1 || CycleRate > 65535)	//범위
						continue;

					String AcronymStr = thisRow.ItemArray[this._AcronymIndex].ToString();
					TagInfo PGNTagInfo = this._TagFile.NewTagInfoHelper();
					PGNTagInfo.Name = thisRow.ItemArray[this._PGNIndex].ToString();
					// A PGN without an underscore gets the prefix "0_", so "61444" becomes
					// "0_61444".
					if(PGNTagInfo.Name.IndexOf('_') == -1)
						PGNTagInfo.Name = "0_" + PGNTagInfo.Name;
					PGNTagInfo.TypeName = AcronymStr;
					PGNTagInfo.Comment = thisRow.ItemArray[this._DescriptionIndex].ToString();
					PGNTagInfo.SetCommentFlag();
					SAEJ1939_TAG_Def.SetPriority(PGNTagInfo, (uint)Priority);
					SAEJ1939_TAG_Def.SetCycle(PGNTagInfo, (uint)CycleRate);
					SAEJ1939_TAG_Def.SetPGNLength(PGNTagInfo, (ushort)PGNLength);
					// Every imported PGN tag is marked for both transmit and receive.
					SAEJ1939_TAG_Def.SetTXList(PGNTagInfo, true);
					SAEJ1939_TAG_Def.SetRXList(PGNTagInfo, true);
					
					TagDataType PGNDataType = this._TagFile.NewTagDataTypeHelper();
					PGNDataType.Type = (uint)TagDataType.TypeID.Structure;
					PGNDataType.Name = AcronymStr;
					StructureInfo PGNSubInfo = PGNDataType.CreateSubInfo(TagDataType.TypeID.Structure) as StructureInfo;
					PGNSubInfo.AdditionalInfo = (ushort)PGNLength;
					ArrayList TransMemberList = new ArrayList();

					TagInfo TaginfoMember = this._TagFile.NewTagInfoHelper();
					TaginfoMember.Name = "ARRAY";
					TaginfoMember.TypeName = "BYTE[0.." + (PGNLength-1).ToString() + "]";
					TaginfoMember.Type = (uint)TagDataType.TypeID.Array;
					TaginfoMember.Comment = PGNTagInfo.Comment;
					TaginfoMember.SetCommentFlag();
					TransMemberList.Add(TaginfoMember);
					
					// The byte array type is created only if neither the tag file nor this handler
					// already knows it. It is then added to the output list ahead of the structure
					// that uses it.
					if(this._TagFile.GetDataTypeNo(TaginfoMember.TypeName) == 0 && this._ImportDataTypeList.Contains(TaginfoMember.TypeName) == false) {
						TagDataType tempTypeArray = null;
						tempTypeArray = this._TagFile.NewTagDataTypeHelper();
						tempTypeArray.Name = TaginfoMember.TypeName; 
						tempTypeArray.Type = (uint)TagDataType.TypeID.Array;
						ArrayInfo NewInfo = tempTypeArray.CreateSubInfo(TagDataType.TypeID.Array) as ArrayInfo;
						NewInfo.BaseType = this._TagFile.GetDataTypeNo("BYTE");
						NewInfo.BaseTypeName = this._TagFile.GetDataTypeName(NewInfo.BaseType);
						ArrayInfo.DimensionInfo DimInfo = new ArrayInfo.DimensionInfo();
						DimInfo.LowerBound = 0;
						DimInfo.UpperBound = (PGNLength-1);
						NewInfo.DimensionList.Add(DimInfo);
						tempTypeArray.SubInfo = NewInfo;
						this._ImportDataTypeList[TaginfoMember.TypeName] = tempTypeArray;
						PGNTypeList.Add(tempTypeArray);

						this._importLog.AddLogWithResource(ImportLog.DataKind.DataType, LogList.LogKind.Success, tempTypeArray.Name, "XML_INFO_ANALYZE_SUCCESS");
						++this._importLog[ImportLog.DataKind.DataType].SuccessCount;
					}


					do {
						if(thisRow.ItemArray[this._SupportIndex].ToString() == "YES") {
							TagInfo SPNMember = this._TagFile.NewTagInfoHelper();
							SPNMember.Name = thisRow.ItemArray[this._SPNIndex].ToString();
							SPNMember.TypeName = thisRow.ItemArray[this._SPNSizeIndex].ToString();

							ushort StringLen = 0;
							// A declared size is read from the brackets. For example, in
							// "STRING(20)" the substring from index 7 of length 10 − 8 is "20". A
							// bare "STRING" or an unparsable size leaves 0.
							if(SPNMember.TypeName.Length >= 6 && SPNMember.TypeName.Substring(0,6) == "STRING") {
								if(SPNMember.TypeName.Length >= 9)
                                {
									try
                                    {
										StringLen = ushort.Parse(SPNMember.TypeName.Substring(7,SPNMember.TypeName.Length - 8));
									}
                                    catch
                                    {
										StringLen = 0;
                                    }
								}

								SPNMember.Type = (uint)TagDataType.TypeID.String;
							}
							else
								SPNMember.Type = (uint)TagDataType.GetBaseDataTypeID(SPNMember.TypeName, true);
							
							bool bSPNBitType;
							ushort SPNLength;
							bool bSPNLengthInfo = GetSPNLengthInfo(thisRow.ItemArray[this._SPNLengthIndex].ToString(), out bSPNBitType, out SPNLength);
							if(bSPNBitType == false) SPNLength *= 8;
							uint SPNOffset;
							bool bSPNOffset = GetSPNOffsetInfo(thisRow.ItemArray[this._SPNOffsetIndex].ToString(), out SPNOffset);
							if(bSPNLengthInfo != false) {
								if(bSPNOffset != false && SPNMember.Name != "" && SPNMember.Type != (uint)TagDataType.TypeID.NONE) {
									SPNMember.Comment = thisRow.ItemArray[this._SPNNameIndex].ToString();
									SPNMember.SetCommentFlag();
									SAEJ1939_TAG_Def.SetConversionFlag(SPNMember, false);
									SAEJ1939_TAG_Def.SetSPNLength(SPNMember, SPNLength);
									SAEJ1939_TAG_Def.SetOffset(SPNMember, SPNOffset);
									if(SPNMember.Type == (uint)TagDataType.TypeID.String) {
										// Without a declared size, the bit length decides. For
										// example, "5 bytes" gives 40 bits and so "STRING(5)".
										if(StringLen == 0)
											StringLen = (ushort)(SPNLength/8);

										SPNMember.TypeName = "STRING(" + StringLen.ToString() + ")";
										
										// Unlike in BuildPGNPreDefinedTable, the member keeps the
										// plain String type id. The new string type only goes to
										// the output list and _ImportDataTypeList.
										if(this._TagFile.GetDataTypeNo(SPNMember.TypeName) == 0 && this._ImportDataTypeList.Contains(SPNMember.TypeName) == false) {
											TagDataType StringDataType = this._TagFile.NewTagDataTypeHelper();
											StringDataType.Type = (uint)TagDataType.TypeID.String;
											StringDataType.Name = SPNMember.TypeName;
											StringDataType.DataSize = (uint)(StringLen * 8);
											this._ImportDataTypeList[StringDataType.Name] = StringDataType;
											PGNTypeList.Add(StringDataType);

											this._importLog.AddLogWithResource(ImportLog.DataKind.DataType, LogList.LogKind.Success, StringDataType.Name, "XML_INFO_ANALYZE_SUCCESS");
											this._importLog[ImportLog.DataKind.DataType].SuccessCount += 1;
										}
									}
									TransMemberList.Add(SPNMember);

									if(this._TagFile._ConversionData != null) {
										String ItemName = PGN.ToString() + "." + SPNMember.Name;
										if(this._TagFile._ConversionData.ContainsKey(ItemName) == false) {
											ConversionInfo SPNConvert = new ConversionInfo((TagDataType.TypeID)SPNMember.Type);
											SPNConvert.Enabled = false;
											SPNConvert.RawDataType = (ushort)SPNMember.Type;

											String[] strOffset = (thisRow.ItemArray[this._OffsetIndex].ToString()).Split(' ');
											String[] strResol = (thisRow.ItemArray[this._ScalingIndex].ToString()).Split(' ');
											String[] strActualRange = (thisRow.ItemArray[this._RangeIndex].ToString()).Split(' ');
											if(strOffset.Length >= 1 && strResol.Length >= 1 && strActualRange.Length >= 3) {
												if(SPNConvert.UpdateScaledDataType(strResol[0],strOffset[0],strActualRange[0],strActualRange[2])) {
													this._TagFile._ConversionData[ItemName] = SPNConvert;
												}
											}
										}
									}
								}
							}
						}

						if(Row+1 >= this._ImportedPGNTable.Rows.Count || int.Parse(this._ImportedPGNTable.Rows[Row+1][this._PGNIndex].ToString()) != PGN)
							break;
						
						++Row;
						thisRow = this._ImportedPGNTable.Rows[Row];
					}while(PGN == int.Parse(thisRow.ItemArray[this._PGNIndex].ToString()));

					PGNSubInfo.MemberList = TransMemberList;
					PGNDataType.SubInfo = PGNSubInfo;
					// Uses the same bit packing as BuildPGNPreDefinedTable. One success entry is
					// logged per structure, in addition to any array and string types logged
					// above.
					PGNDataType.Info += (uint)(((PGN&0x03ffff)<<14) + ((Priority&0x07)<<1));
					PGNTypeList.Add(PGNDataType);
					this._importLog.AddLogWithResource(ImportLog.DataKind.DataType, LogList.LogKind.Success, PGNDataType.Name, "XML_INFO_ANALYZE_SUCCESS");
					++this._importLog[ImportLog.DataKind.DataType].SuccessCount;
				}
			} catch(Exception e) {
				this._importLog.FatalError = TagDef.GetErrorCodeFromErrorException(e);
			} finally {
				this._ProgressDlg.Close();
			}

			return this._importLog;
		}

		/// <summary>
		/// Splits every line on tab characters. The first line gives the headers, with quotes
		/// removed; quotes in data cells are kept. Any exception, such as an unreadable file or a
		/// duplicate header, returns -1.
		/// </summary>
		private int ImportCSVFile(String path, out DataTable table) {
			table = new DataTable();
			try {
				string[] s_lines = File.ReadAllLines(path);
				// A header with no data line counts as a failure.
				if(s_lines.Length < 2) return -1;
				string[] column_items = s_lines[0].Split('\t');
				if(column_items.Length < 4 || column_items.Length > 15) return -1;

				foreach (string ColumnStr in column_items)
					table.Columns.Add(ColumnStr.Replace("\"", string.Empty)); 
			
				for(int Row=1; Row < s_lines.Length; Row++) {
					string[] thisRowItem = s_lines[Row].Split('\t');

					// Lines with fewer than 3 cells or more cells than headers are dropped without
					// notice. Lines that are short but accepted leave their last columns at the
					// column default.
					if(thisRowItem.Length >= 3 && thisRowItem.Length <= column_items.Length) {
						table.Rows.Add(thisRowItem);
					}
				}
			} catch {
				return -1;
			}
	
			return 0;
		}

    }
}
