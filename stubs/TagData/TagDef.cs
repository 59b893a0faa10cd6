// Stand-in for the host editor's base library (BradeVel.BaseClasses.EditDriver): not the host's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace BradeVel.BaseClasses.EditDriver.TagData
{
    /// <summary>The host's texts and error codes of tag data.</summary>
    public static class TagDef
    {
        public const int TD_NAME_MAXANSILEN = 255;

        private static readonly Dictionary<string, string> Strings = new Dictionary<string, string>
        {
            { "MSG_ERROR_REPLACE_EXISTED_DATA", "{1} \"{0}\" already exists. Replace it?" },
            { "CONFLICT_TYPE_NAME_DATATYPE", "Data type" },
            { "DIALOG_TITLE_TAG_IMPORT", "Import" },
            { "FILE_SETTING_MISMATCH", "The file was written for other settings." },
            { "FILTER_USAGE_ALL", "(All)" },
            { "XML_INFO_IMPORT_SUCCESS", "Imported." },
            { "XML_INFO_SKIP_EXIST", "Skipped: it already exists." },
            { "XML_INFO_ANALYZE_SUCCESS", "Analyzed." },
            { "MSG_OUT_PUT_LOG_IMPORT", "The log was written." },
            { "MSG_ERROR_OUT_PUT_LOG", "The log could not be written to {0}." },
        };

        private static readonly Dictionary<uint, string> Errors = new Dictionary<uint, string>
        {
            { 1, "Unknown error." },
            { 2, "\"{0}\" already exists." },
            { 3, "\"{0}\" is not a valid tag name." },
            { 4, "The scope of \"{0}\" does not exist." },
            { 5, "The file is not of a kind that can be imported." },
            { 6, "The file is not in the expected format." },
            { 7, "The file was written for other settings." },
            { 8, "The data type \"{0}\" is in use." },
            { 9, "\"{0}\" is not a valid data type name." },
            { 10, "The file could not be read or written. {0}" },
            { 11, "A data type that \"{0}\" names does not exist or is not supported." },
            { 12, "\"{0}\" was not found." },
            { 16, "The first member of \"{0}\" must be the ARRAY member." },
            { 17, "A member of \"{0}\" lies past the PGN data length." },
            { 25, "The array \"{0}\" has a wrong number of dimensions." },
            { 26, "The range of \"{0}\" is not valid." },
            { 27, "The structure \"{0}\" has no members or too many." },
            { 28, "A member name of \"{0}\" is used twice." },
            { 29, "A member name of \"{0}\" is not valid." },
        };

        public static string GetString(string key)
        {
            string text;
            return Strings.TryGetValue(key, out text) ? text : key;
        }

        public static string GetErrorString(uint code, string name)
        {
            string text;
            if (!Errors.TryGetValue(code, out text))
                text = Errors[1];
            return string.Format(text, name);
        }

        public static uint GetErrorCodeFromErrorException(Exception e)
        {
            return e is IOException || e is UnauthorizedAccessException ? 10u : 1u;
        }

        public static void GetErrorInfoInIO(Exception ex, bool IO_Flg, out uint ret, out string errMsg)
        {
            ret = IO_Flg ? 10u : GetErrorCodeFromErrorException(ex);
            errMsg = GetErrorString(ret, ex.Message);
        }
    }

    public static class GlobalDef
    {
        public enum RESULT : uint { SUCCESS = 0, ERROR = 1 }
    }

    /// <summary>Messages of one kind of data in an import log.</summary>
    public class LogList : List<string>
    {
        public enum LogKind { INFORMATION, Success = INFORMATION, WARNING, ERROR }

        public uint SuccessCount;
        public uint ErrorCount;
    }

    /// <summary>The log of an analysis or an import.</summary>
    public class ImportLog
    {
        public enum WorkKind { Analyze, Import }
        public enum DataKind { DATATYPE, DataType = DATATYPE, Data, Scope }

        private readonly Hashtable _Lists = new Hashtable();

        public ImportLog(WorkKind kind, string path)
        {
            Kind = kind;
            FilePath = path;
        }

        public WorkKind Kind { get; private set; }
        public string FilePath { get; private set; }
        public uint FatalError { get; set; }

        public LogList this[DataKind kind]
        {
            get
            {
                if (!_Lists.ContainsKey(kind))
                    _Lists[kind] = new LogList();
                return (LogList)_Lists[kind];
            }
        }

        public void AddLogWithResource(DataKind data, LogList.LogKind kind, string name, string resKey)
        {
            this[data].Add(string.Format("{0}\t{1}\t{2}", kind, name, TagDef.GetString(resKey)));
        }

        public void AddLog(DataKind data, LogList.LogKind kind, string name, uint errorCode)
        {
            this[data].Add(string.Format("{0}\t{1}\t{2}", kind, name, TagDef.GetErrorString(errorCode, name)));
        }

        /// <summary>Writes the messages, and the fatal error if any, to a text file.</summary>
        public void Write(string path)
        {
            using (StreamWriter writer = new StreamWriter(path))
            {
                writer.WriteLine("{0}: {1}", Kind, FilePath);
                if (FatalError != 0)
                    writer.WriteLine(TagDef.GetErrorString(FatalError, FilePath));
                foreach (DataKind kind in new[] { DataKind.DATATYPE, DataKind.Data, DataKind.Scope })
                {
                    foreach (string line in this[kind])
                        writer.WriteLine(line);
                }
            }
        }
    }

    /// <summary>Progress of a long task, shown by TagDataProgressForm.</summary>
    public class Counter
    {
        public int Count;
        public int Total;
    }

    public interface ICounterOwner
    {
        Counter Counter { get; }
    }
}
