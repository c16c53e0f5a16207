/*
 * Checks how native results become HandleResults. A nonzero error code gives a failed result
 * carrying the library's text. A refused command, index 0, gives the handler's own message. An
 * exception inside a handler gives a failed result whose message starts with the handler's text
 * and "error:".
 */
using Xunit;
using XREngineService.sdk;
using XREngineService.utils;

namespace XREngineService.Tests
{
    public class HandleResultUtilsTests : DeviceTest
    {
        [Fact]
        public void NativeErrorCodesBecomeFailedResultsWithTheLibrarysText()
        {
            var servo = AxisHandler.GetServOnState(NetId, 9);
            Assert.False(servo.IsSuccess);
            Assert.Equal("invalid parameter", servo.Message);

            int data = 0;
            var sdo = AIOHandler.GetSlaveConfig(NetId, 0, 0x2000, 1, 2, 4, ref data);
            Assert.False(sdo.IsSuccess);
            Assert.Equal("SDO object not found", sdo.Message);
        }

        [Fact]
        public void ARefusedCommandGetsTheHandlersMessageAndATakenOneTheNativeText()
        {
            // The arguments are command index, error code and message: (7, 0) succeeds, (0, 21)
            // takes the message, and (7, 21) takes the native text.
            Assert.True(HandleResultUtils.BuildHandleResult(7, 0, "api").IsSuccess);
            Assert.Equal("api", HandleResultUtils.BuildHandleResult(0, 21, "api").Message);
            Assert.Equal("invalid parameter", HandleResultUtils.BuildHandleResult(7, 21, "api").Message);

            var move = AxisHandler.MoveDistance(NetId, 0, 100);
            Assert.False(move.IsSuccess);
            Assert.Equal("控制轴相对位置移动报错！", move.Message);
        }

        [Fact]
        public void AThrownErrorBecomesAFailedResult()
        {
            var move = AxisHandler.StartMultiAxisMoving(NetId, null, new double[0]);
            Assert.False(move.IsSuccess);
            Assert.StartsWith("使多个轴同时移动到设定的位置报错！error:", move.Message);
        }
    }
}
