// Stand-in for the host editor's base library (BradeVel.BaseClasses.EditDriver): not the host's code.
using System.Collections;

namespace BradeVel.BaseClasses.EditDriver.TagData
{
    /// <summary>The tag files of one driver, by model.</summary>
    public class DriverTagData
    {
        protected bool _UseUnicode;
        protected uint _MyPlcCode;
        protected DriverProperty _DrvProp;

        public DriverTagData(uint MyPlcCode, bool UseUnicode, DriverProperty dp)
        {
            _MyPlcCode = MyPlcCode;
            _UseUnicode = UseUnicode;
            _DrvProp = dp;
        }

        public uint PlcCode { get { return _MyPlcCode; } }
        public Hashtable TagFiles { get; private set; } = new Hashtable();

        public TagFile this[ushort model]
        {
            get { return TagFiles[model] as TagFile; }
        }

        public void SetTagFile(TagFile file)
        {
            file.Parent = this;
            TagFiles[file.Model] = file;
        }

        public virtual TagFile NewTagFileHelper()
        {
            return new TagFile(_UseUnicode);
        }
    }

    /// <summary>The host's store of tag data, kept in memory per PLC code.</summary>
    public class TagManager
    {
        private readonly Hashtable _Data = new Hashtable();

        public bool IsTagPLCType(uint PlcCode, ushort Model)
        {
            DriverTagData data = _Data[PlcCode] as DriverTagData;
            return data != null && data[Model] != null;
        }

        /// <summary>The stored tag file of a model, whichever driver's data holds it.</summary>
        public TagFile FindTagFile(ushort Model)
        {
            foreach (DriverTagData data in _Data.Values)
            {
                if (data[Model] != null)
                    return data[Model];
            }
            return null;
        }

        /// <summary>Fills DrvTagData with the stored tag files; 1 when none are stored.</summary>
        public int GetDriverTagData(uint PlcCode, ref DriverTagData DrvTagData)
        {
            DriverTagData data = _Data[PlcCode] as DriverTagData;
            if (data == null)
                return 1;
            foreach (TagFile file in data.TagFiles.Values)
                DrvTagData.SetTagFile(file);
            return 0;
        }

        public uint SetDriverTagData(DriverTagData DrvTagData)
        {
            DriverTagData copy = new DriverTagData(DrvTagData.PlcCode, false, null);
            foreach (DictionaryEntry entry in DrvTagData.TagFiles)
                copy.TagFiles[entry.Key] = entry.Value;
            _Data[DrvTagData.PlcCode] = copy;
            return 0;
        }
    }

    /// <summary>The host's store of each driver's extra tag data bytes, kept in memory per PLC code.</summary>
    public class ExtraTagManager
    {
        private readonly Hashtable _Data = new Hashtable();

        public int GetDriverExtraTagData(uint PlcCode, ref byte[] Data)
        {
            Data = _Data[PlcCode] as byte[];
            return Data == null ? 1 : 0;
        }

        public uint SetDriverExtraTagData(uint PlcCode, byte[] Data)
        {
            _Data[PlcCode] = Data;
            return 0;
        }
    }
}
