/*
 * Tests the digital I/O handlers on the slave at 1003 and the analog I/O handlers on the slave at
 * 1004. The device wires each output to the input with the same number, so inputs are driven by
 * writing outputs first. Multi-channel reads come back as one entry per channel, carrying
 * ChannelNo and Status in channel order.
 */
using System.Linq;
using Xunit;
using XREngineService.sdk;

namespace XREngineService.Tests
{
    public class IOHandlerTests : DeviceTest
    {
        private const ushort Dio = 1003, Aio = 1004;

        [Fact]
        public void ReadsDigitalInputs()
        {
            Assert.Equal(Dio, DIOHandler.GetDISlaveIDByChannel(NetId, 5).Data);
            // DO n is wired to DI n: DO 8 and 10 on.
            DIOHandler.PutMultiDOStatus(NetId, Dio, 0, 16, 0x0500);
            Assert.True(DIOHandler.GetOneDIStatus(NetId, Dio, 10).Data);
            var inputs = DIOHandler.GetMultiDIStatus(NetId, Dio, 8, 3);
            Assert.True(inputs.IsSuccess);
            Assert.Equal(new[] { 8, 9, 10 }, inputs.Data.Select(c => c.ChannelNo));
            Assert.Equal(new[] { true, false, true }, inputs.Data.Select(c => c.Status));
        }

        [Fact]
        public void WritesAndReadsBackDigitalOutputs()
        {
            Assert.Equal(Dio, DIOHandler.GetDOSlaveIDByChannel(NetId, 3).Data);
            Assert.True(DIOHandler.PutOneDOStatus(NetId, Dio, 3, true).IsSuccess);
            Assert.True(DIOHandler.GetOneDOStatus(NetId, Dio, 3).Data);
            // Writes channels 4 to 7 from 0b0110, so only 5 and 6 are on; channel 3 keeps the
            // state set just before it, as the read of 3 to 7 shows.
            Assert.True(DIOHandler.PutMultiDOStatus(NetId, Dio, 4, 4, 0b0110).IsSuccess);
            var outputs = DIOHandler.GetMultiDOStatus(NetId, Dio, 3, 5);
            Assert.True(outputs.IsSuccess);
            Assert.Equal(new[] { 3, 4, 5, 6, 7 }, outputs.Data.Select(c => c.ChannelNo));
            Assert.Equal(new[] { true, false, true, true, false }, outputs.Data.Select(c => c.Status));
        }

        [Fact]
        public void ReadsAnalogInputs()
        {
            Assert.Equal(4, AIOHandler.GetAIChannelsNum(NetId).Data);
            Assert.Equal(Aio, AIOHandler.GetAISlaveIDByChannel(NetId, 2).Data);
            // For channel 2, the AI slave index (3) and physical address (1004) are different
            // numbers.
            Assert.Equal(3, AIOHandler.GetAISlaveIndexByChannel(NetId, 2).Data);
            // AO n is wired to AI n.
            AIOHandler.SetAOChannelValue(NetId, 2, -16384);
            Assert.Equal(-16384, AIOHandler.GetAIChannelLValue(NetId, 2u).Data);
            Assert.Equal(-16384, AIOHandler.GetAIChannelLValue(NetId, Aio, 2).Data);
            // The float reads are compared to 3 decimal places.
            Assert.Equal(-5.0, AIOHandler.GetAIChannelFValue(NetId, 2u).Data, 3);
            Assert.Equal(-5.0, AIOHandler.GetAIChannelFValue(NetId, Aio, 2).Data, 3);
        }

        [Fact]
        public void SetsAndReadsBackAnalogOutputs()
        {
            Assert.Equal(4, AIOHandler.GetAOChannelsNum(NetId).Data);
            Assert.Equal(Aio, AIOHandler.GetAOSlaveIDByChannel(NetId, 1).Data);
            Assert.Equal(3, AIOHandler.GetAOSlaveIndexByChannel(NetId, 1).Data);
            Assert.True(AIOHandler.SetAOChannelValue(NetId, 1, 16383).IsSuccess);
            Assert.Equal(16383, AIOHandler.GetAOChannelValue(NetId, 1).Data);
        }

        [Fact]
        public void WritesAndReadsBackASlaveConfiguration()
        {
            int value = 1234;
            // The value is written to slave index 1 as a 4-byte object and comes back unchanged
            // through the ref argument of the read.
            Assert.True(AIOHandler.WriteSlaveConfig(NetId, 1, 0x6081, 0, 2, 4, ref value).IsSuccess);
            int read = 0;
            Assert.True(AIOHandler.GetSlaveConfig(NetId, 1, 0x6081, 0, 2, 4, ref read).IsSuccess);
            Assert.Equal(1234, read);
        }
    }
}
