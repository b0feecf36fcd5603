// Stand-in for the Unity engine, which is a host program and not rebuilt here: just the two
// members that src/ calls, doing their real work on plain .NET.
namespace UnityEngine
{
    internal class WWW
    {
        /// <summary>URL-encodes the text as UTF-8.</summary>
        public static string EscapeURL(string s)
        {
            return System.Net.WebUtility.UrlEncode(s);
        }
    }

    internal class Debug
    {
        /// <summary>Writes the message to the console.</summary>
        public static void Log(object message)
        {
            System.Console.WriteLine(message);
        }
    }
}
