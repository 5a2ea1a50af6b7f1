/*
 * Formats an int with group separators and no decimals; for example, 1234567 becomes 1,234,567
 * when the separator is a comma.
 */
namespace Garrovio{
	public static class IntExtensions {
		public static string ToCurrencyFormat(this int i) {
            return i.ToString("#,##0");
		}
	}
}
