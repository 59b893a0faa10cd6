namespace BradeVel.Drivers.SAEJ1939.TagData
{
  /// <summary>
  /// Stores some constant return codes in the form of const variables
  /// </summary>
  public class RETURN_CODE
	{
		/// <summary>
		/// success
		/// </summary>
    public const int SUCCESS = 0;
		/// <summary>
		/// cancel
		/// </summary>
    public const int CANCEL = 1;
		/// <summary>
		/// error
		/// </summary>
    public const int ERROR = -1;
    /// <summary>
    /// An error occurred when loading DLL.
    /// </summary>
    public const int DLL_NOT_FOUND = -2;
	}
}
