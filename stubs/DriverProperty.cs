// Stand-in for the host editor's base library (BradeVel.BaseClasses.EditDriver): not the host's code.
using System.Collections;
using System.Collections.Generic;
using BradeVel.BaseClasses.EditDriver.TagData;

namespace BradeVel.BaseClasses.EditDriver
{
    public interface IDriverProperty
    {
        TagManager TagManager { get; }
        ExtraTagManager ExtraTagManager { get; }
        DriverTagData NewDriverTagDataHelper();
        TagFile NewTagFileHelper();
    }

    /// <summary>The host's property store of one driver: settings by key, with a table of defaults.</summary>
    public interface IDriverAPIs
    {
        object this[string key] { get; set; }
        void GetDefaultProperty(string key, ref string value);
        uint MergeExtraSoftPLCInfo(ushort Model, string[] AddressList, byte[] Data);
    }

    public class DriverAPIs : IDriverAPIs
    {
        /// <summary>The defaults of the settings that the driver's pages read.</summary>
        public static readonly Dictionary<string, string> Defaults = new Dictionary<string, string>
        {
            { "[gmu],name", "0000000000000000" },
            { "[gmu],preferredaddress", "0" },
            { "[gmu],baudrate", "0" },
            { "[node],model", "0" },
        };

        private readonly Hashtable _Values = new Hashtable();

        public object this[string key]
        {
            get { return _Values[key]; }
            set { _Values[key] = value; }
        }

        public void GetDefaultProperty(string key, ref string value)
        {
            string text;
            if (Defaults.TryGetValue(key, out text))
                value = text;
        }

        /// <summary>A driver that is not of a tag PLC keeps no extra information here: nothing merged.</summary>
        public uint MergeExtraSoftPLCInfo(ushort Model, string[] AddressList, byte[] Data)
        {
            return 0;
        }
    }

    /// <summary>Base of a driver's property object, which the host loads and asks for pages and data.</summary>
    public class DriverProperty : IDriverProperty
    {
        private readonly Dictionary<uint, IDriverAPIs> _APIs = new Dictionary<uint, IDriverAPIs>();

        public DriverProperty()
        {
            TagManager = new TagManager();
            ExtraTagManager = new ExtraTagManager();
        }

        /// <summary>The PLC code that the host gave the driver.</summary>
        public uint MyPlcCode { get; set; }
        /// <summary>Set by the host for drivers of tag-based PLCs.</summary>
        public bool IsTagPlc { get; set; } = true;
        public TagManager TagManager { get; set; }
        public ExtraTagManager ExtraTagManager { get; set; }

        public uint GetPlcCode(uint DriverID) { return MyPlcCode; }
        public virtual bool SupportTagImport(uint DriverID) { return true; }

        /// <summary>The property store of a driver id, one for each id.</summary>
        public IDriverAPIs DriverAPIs(uint DriverID)
        {
            IDriverAPIs api;
            if (!_APIs.TryGetValue(DriverID, out api))
                _APIs[DriverID] = api = new DriverAPIs();
            return api;
        }

        public virtual IDriverControl NewGUI(uint DriverID, string Group) { return null; }
        public virtual uint InQuiry(uint DriverID, string Key) { return 0; }
        public virtual object GetPropertySummary(uint DriverID, string strKey) { return null; }
        public virtual object GetPropertyName(uint DriverID) { return null; }
        public virtual object GetPropertyMakerName(uint DriverID) { return null; }
        public virtual DriverTagData NewDriverTagDataHelper() { return new DriverTagData(MyPlcCode, true, this); }
        public virtual bool NeedExtraSoftPLCInfo(uint DriverID, ushort Model) { return false; }
        public virtual uint MergeExtraSoftPLCInfo(uint DriverID, ushort Model, string[] AddressList, byte[] Data)
        {
            return DriverAPIs(DriverID).MergeExtraSoftPLCInfo(Model, AddressList, Data);
        }

        public TagFile NewTagFileHelper()
        {
            return NewDriverTagDataHelper().NewTagFileHelper();
        }
    }

    /// <summary>An address of the project that uses a tag.</summary>
    public class AddressInformation
    {
        public string Address;
    }

    /// <summary>The tags that a PLC of the project uses.</summary>
    public class UsingTagInfomation
    {
        public UsingTagInfomation(DriverTagData DrvTagData, string PlcName, AddressInformation[] Informations)
        {
            this.DrvTagData = DrvTagData;
            this.PlcName = PlcName;
            this.Informations = Informations;
        }

        public DriverTagData DrvTagData { get; private set; }
        public string PlcName { get; private set; }
        public AddressInformation[] Informations { get; private set; }
    }
}
