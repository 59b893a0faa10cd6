// Stand-in for the host editor's base library (BradeVel.BaseClasses.EditDriver): not the host's code.
// The type codes of the host's type table. One set of values stands under all the names that the
// plug-in uses (Def.TypeID, TagDataType.TypeID, TagDataType.TYPE, DATA_TYPE).
namespace BradeVel.BaseClasses.EditDriver.Def
{
    [System.ComponentModel.TypeConverter(typeof(BradeVel.BaseClasses.EditDriver.TagData.Control.DataTypes.DataTypeItem.TypeIDConverter))]
    public enum TypeID : uint
    {
        TID_BOOL = 2, Bool = 2,
        TID_SINT = 3, TID_BYTE = 4, TID_INT = 5, TID_WORD = 6, TID_DINT = 7, TID_DWORD = 8, TID_REAL = 9,
        TID_USINT = 16, TID_UINT = 17, TID_UDINT = 18, TID_TIME = 19, TID_TIME_OF_DAY = 20, TID_DATE = 21,
        TID_DATE_AND_TIME = 22, TID_LREAL = 23, TID_LINT = 24, TID_ULINT = 25, TID_LTIME = 26,
        TID_STRING = 27, TID_LWORD = 28, TID_BOOL8 = 29,
        TID_POINTER = 33, TID_ALIAS = 34, TID_SUBRANGE = 35, TID_ARRAY = 36, TID_STRUCT = 38, TID_ENUM = 39,
    }
}

namespace BradeVel.BaseClasses.EditDriver.TagData
{
    public enum DATA_TYPE : uint
    {
        STRING = 27, ARRAY = 36, STRUCT = 38,
    }
}
