/*
 * Tests loading and unloading the master, the axis list of network 0, and that a call made after
 * unloading fails with the library's text and an empty array rather than null.
 */
using Xunit;
using XREngineService.sdk;

namespace XREngineService.Tests
{
    public class MasterDeviceHandlerTests : DeviceTest
    {
        [Fact]
        public void LoadsAndUnloadsTheDevice()
        {
            // The DeviceTest constructor has already loaded the device, so this second load still
            // reports success.
            var load = MasterDeviceHandler.LoadDevice();
            Assert.True(load.IsSuccess && load.Data);
            var unload = MasterDeviceHandler.UnLoadDevice();
            Assert.True(unload.IsSuccess && unload.Data);
        }

        [Fact]
        public void ListsTheNetworksAxes()
        {
            var axes = MasterDeviceHandler.GetNetAxisList(NetId);
            Assert.True(axes.IsSuccess);
            Assert.Equal(new byte[] { 0, 1 }, axes.Data);
        }

        [Fact]
        public void CallsWithoutALoadedDeviceFail()
        {
            MasterDeviceHandler.UnLoadDevice();
            var axes = MasterDeviceHandler.GetNetAxisList(NetId);
            Assert.False(axes.IsSuccess);
            Assert.Equal("device not loaded", axes.Message);
            Assert.Empty(axes.Data);
        }
    }
}
