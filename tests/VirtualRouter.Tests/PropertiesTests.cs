/*
 * Checks that the resources yield a 16-pixel-wide image and that the default settings object
 * exists.
 */
using VirtualRouter.Properties;
using Xunit;

namespace VirtualRouter.Tests
{
    public class PropertiesTests
    {
        [Fact]
        public void TheTimeSpImageAndTheSettingsLoad()
        {
            Assert.Equal(16, Resources.GetTimeSpImage().Width);
            Assert.NotNull(Settings.Default);
        }
    }
}
