// Stand-in for the host editor's base library (BradeVel.BaseClasses.EditDriver): not the host's code.
namespace BradeVel.BaseClasses.EditDriver.TagData
{
    /// <summary>Named item of a tag file: tag, data type or scope.</summary>
    public class BaseNameTagData
    {
        public string Name { get; set; } = string.Empty;
    }

    /// <summary>A scope of a tag file; the tag file holds one global scope.</summary>
    public class ScopeInfo : BaseNameTagData
    {
        public ScopeInfo(string name)
        {
            Name = name;
        }
    }
}
