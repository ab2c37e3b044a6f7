/*
 * Checks text against fixed ASCII patterns and leaves the reason for a failure in the shared
 * static error field; each check resets that field, so read it right after the call.
 */
using System.Text.RegularExpressions;

namespace Filter
{
	public class MFilter
	{
		//"empty" for an empty field, else "format"
		public static string error = string.Empty;
		
		public static bool CheckName(string text)
		{
			return Check(text, "^[A-Za-z0-9_]+$");
		}
		
		public static bool CheckNumber(string text)
		{
			return Check(text, "^[0-9]+$");
		}
		
		private static bool Check(string text, string pattern)
		{
			error = string.Empty;
			if(text == null || text == string.Empty)
				error = "empty";
			else if(!Regex.IsMatch(text, pattern))
				error = "format";
			
			return error == string.Empty;
		}
	}
}
