// The studio framework's ColorExtension, written from its callers: colours a log header ("[ERROR]",
// "DribblingLogic::OnUserInput"...) with a Unity rich text tag, for the console.
namespace Common.Extensions
{
    public static class ColorExtension
    {
        public static string LogHeader(this ColorNames color, string text)
        {
            return string.Format("<color={0}>{1}</color>", color, text);
        }

        public static string LogHeader(this string text, ColorNames color)
        {
            return LogHeader(color, text);
        }
    }
}
