/*
 * Checks the ToDecimal and ToInt string extensions: empty text reads as zero, and German-formatted
 * currency or grouped numbers read back to their value.
 */
using System.Globalization;
using Plugin.Sdk.Extensions;
using Xunit;

namespace Plugin.Tests
{
    public class ExtensionsTests
    {
        [Fact]
        public void ToDecimal_and_ToInt_give_0_for_empty_text_and_read_formatted_numbers()
        {
            var culture = CultureInfo.GetCultureInfo("de-DE");

            Assert.Equal(0m, "".ToDecimal(culture));
            // The currency string carries a symbol and German separators, so both must be handled
            // when it is read back.
            Assert.Equal(1234.5m, 1234.5m.ToString("C", culture).ToDecimal(culture));
            Assert.Equal(0, "".ToInt(culture));
            Assert.Equal(8085, 8085.ToString("N0", culture).ToInt(culture));
        }
    }
}
