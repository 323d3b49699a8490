/// <summary>
/// Holds one integer error code constant, ERROR_CODE_HAVETEAM, equal to 10001.
/// </summary>
public static class LanguageCode
{
	public const int ERROR_CODE_HAVETEAM = 10001;
}
