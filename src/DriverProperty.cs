/*
 * Builds the editor controls for the SAE J1939 driver and merges extra soft-PLC information into
 * the stored tag data. NewGUI picks a control from the group key, then gives it the tag manager,
 * the driver's API object and the group. GetPropertySummary reuses NewGUI to build a throwaway
 * control and asks it for a summary. MergeExtraSoftPLCInfo loads the driver's tag data and merges
 * the addresses and bytes into the model's tag file. It then saves the file and regenerates the
 * extra tag data from the file's conversion data.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using BradeVel.BaseClasses.EditDriver;
using BradeVel.BaseClasses.EditDriver.TagData;
using BradeVel.Drivers.SAEJ1939.TagData;
using BradeVel.Drivers.SAEJ1939.TagData.Controls.VirtualMode;

namespace BradeVel.Drivers.SAEJ1939
{
	public class DriverProperty : BradeVel.BaseClasses.EditDriver.DriverProperty
	{
		public DriverProperty()
		{
		}
		/// <summary>
		/// Returns null for an unknown group, for the machine group when SupportTagImport is false,
		/// and for device groups whose model has no tag file, after showing a message.
		/// </summary>
		public override IDriverControl NewGUI(uint DriverID, string Group)
		{
			IDriverControl ctrl = null;
			if (Group == "guiportgmu") {
				ctrl = new PortGMUControl();
			} else if (Group == "guimachinegmu") {
				if (SupportTagImport(DriverID)) {
					ctrl = new MachineGMUControl(this, this.MyPlcCode);
				}
			} else if (Group == "guibitdevice" | Group == "guiworddevice" | Group == "guidsystemdevice") {
				// The model read under "dev,model" is converted to short, then cast to ushort for
				// IsTagPLCType.
				object objDevice = DriverAPIs(DriverID)["dev,model"];
				short wDevice = Convert.ToInt16(objDevice);

				if (!this.TagManager.IsTagPLCType(this.GetPlcCode(DriverID), (ushort)wDevice)) {
					string MsgError = SAEJ1939_TAG_Def.GetString("MSG_ERROR_TAGFILE_EMPTY");
					MessageBox.Show(MsgError, "No PGN Data", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
				} else {
					ctrl = new SAEJ1939_TagAddressControl(DriverID);
				}
			}
			if (ctrl == null) {
				return null;
			}
			((DriverControl)ctrl).TagManager = TagManager;
			((DriverControl)ctrl).DriverAPIs = DriverAPIs(DriverID);
			((DriverControl)ctrl).Group = Group;
			return ctrl;
		}

		public override uint InQuiry(uint DriverID, string Key)
		{
			return base.InQuiry(DriverID, Key);
		}

		public override object GetPropertySummary(uint DriverID, string strKey)
		{
			DriverControl ctrl = null;
			// Any other key leaves ctrl null, so the summary is null.
			switch (strKey) {
				case "[node,summary]":
					ctrl = NewGUI(DriverID, "guimachinegmu") as DriverControl;
					break;
				case "[gmu,summary]":
					ctrl = NewGUI(DriverID, "guiportgmu") as DriverControl;
					break;
			}
			if (ctrl == null) {
				return null;
			} else {
				return ctrl.GetSummary();
			}
		}

		public override object GetPropertyName(uint DriverID)
		{
			// The base name is the namespace plus ".String", so BradeVel.Drivers.SAEJ1939 gives
			// "BradeVel.Drivers.SAEJ1939.String", read from the executing assembly.
			string BaseName = string.Format("{0}.String", this.GetType().Namespace);
			System.Resources.ResourceManager rm = new System.Resources.ResourceManager(BaseName, System.Reflection.Assembly.GetExecutingAssembly());
			return rm.GetString("Name");
		}

		public override object GetPropertyMakerName(uint DriverID)
		{
			string BaseName = string.Format("{0}.String", this.GetType().Namespace);
			System.Resources.ResourceManager rm = new System.Resources.ResourceManager(BaseName, System.Reflection.Assembly.GetExecutingAssembly());
			return rm.GetString("MakerName");
		}

		public override DriverTagData NewDriverTagDataHelper()
		{
			return new SAEJ1939_DriverTagData(this.MyPlcCode, true, this);
		}

		public override bool NeedExtraSoftPLCInfo(uint DriverID, ushort Model)
		{
			return true;
		}

		public override uint MergeExtraSoftPLCInfo(uint DriverID, ushort Model, string[] AddressList, byte[] Data)
		{
			if (this.IsTagPlc && this.TagManager != null) {
				// Returns 0 when the model has no tag file or no addresses are given, and
				// uint.MaxValue when addresses come without data.
				if (this.TagManager.IsTagPLCType(this.GetPlcCode(DriverID), Model) == false || AddressList == null || AddressList.Length == 0) {
					return 0;
				}
				if (Data == null || Data.Length == 0) {
					return uint.MaxValue;
				}

				uint drvID = this.GetPlcCode(DriverID);
				DriverTagData objDrvTagData = this.NewDriverTagDataHelper();
				// A result of 0 from GetDriverTagData counts as success; any other result returns
				// 0.
				if (this.TagManager.GetDriverTagData(drvID, ref objDrvTagData) == 0) {
					TagFile objTagData = objDrvTagData[Model];
					if (objTagData != null) {
						uint nErrCode = objTagData.MergeExtraTagPLCInfo(AddressList, Data);
						// The merge code is returned either way, but the tag file is stored and
						// the extra data rebuilt only when HaveToUpdateTagData accepts it.
						if (objTagData.HaveToUpdateTagData(nErrCode)) {
							objDrvTagData.SetTagFile(objTagData);
							this.TagManager.SetDriverTagData(objDrvTagData);

							SAEJ1939_TagFile objSaeTagFile = (SAEJ1939_TagFile)objTagData;
							if (objSaeTagFile != null) {
								byte[] DrvExtraInfo = null;
								this.ExtraTagManager.GetDriverExtraTagData(drvID, ref DrvExtraInfo);
								objSaeTagFile._DriverTagData.DriverExtraInfo = (byte[])DrvExtraInfo.Clone();
								// The conversion table is cleared before LoadConversionData so it
								// is rebuilt from the copied extra info and not mixed with old
								// entries.
								objSaeTagFile._ConversionData = new Hashtable();
								objSaeTagFile.LoadConversionData();
								byte[] NewDrvExtInfo;
								objSaeTagFile.CreateDriverExtraTagData(out NewDrvExtInfo);
								this.ExtraTagManager.SetDriverExtraTagData(drvID, NewDrvExtInfo);
							}
						}
						return nErrCode;
					}
				}
				return 0;
			} else {
				// When the driver is not a tag PLC or has no tag manager, the merge is left to the
				// driver APIs.
				return this.DriverAPIs(DriverID).MergeExtraSoftPLCInfo(Model, AddressList, Data);
			}
		}
	}
}
