/*
 * Checks when Helpers.CanExtendTrialNow allows an extension: the word reset passes only with zero
 * and true, while the other key passes with three and false.
 */
using Identity.Product.UI;
using Xunit;

namespace ObsaDex.Tests.IdentityUI
{
    public class HelpersTests
    {
        [Fact]
        public void ResetExtendsTheTrialOnlyWhenItEndedAfterAnExtension()
        {
            Assert.True(Helpers.CanExtendTrialNow("RESET", 0, true));
            Assert.False(Helpers.CanExtendTrialNow("reset", 3, true));
            Assert.False(Helpers.CanExtendTrialNow("reset", 0, false));
            Assert.True(Helpers.CanExtendTrialNow("ABCDE-FGHIJ-KLMNO-PQRST-UVWXY", 3, false));
        }
    }
}
