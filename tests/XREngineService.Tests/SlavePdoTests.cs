/*
 * Checks that the slave PDO structs marshal to exact byte sizes with no padding, and that their
 * fields sit at the expected offsets. Known values are copied into byte arrays and marshalled back
 * through FromBytes. No device is involved, so the class does not derive from DeviceTest.
 */
using System;
using System.Runtime.InteropServices;
using ElvaVia.EtherCAT.Slave;
using Xunit;

namespace XREngineService.Tests
{
    public class SlavePdoTests
    {
        private static T FromBytes<T>(byte[] bytes)
        {
            // The array is pinned so its address stays fixed while PtrToStructure reads it; Free
            // runs in finally, so the pin is released even if marshalling throws.
            GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                return Marshal.PtrToStructure<T>(handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }

        [Fact]
        public void PdoLayoutsMarshalToTheirSizesWithoutPadding()
        {
            Assert.Equal(11, Marshal.SizeOf<CMC.InPDO>());
            Assert.Equal(11, Marshal.SizeOf<CMC.OutPDO>());
            Assert.Equal(9, Marshal.SizeOf<ETS_OHT.InPDO>());
            Assert.Equal(7, Marshal.SizeOf<ETS_OHT.OutPDO>());
            Assert.Equal(4 * Marshal.SizeOf<EC04H_InPDO>(), Marshal.SizeOf<ETS_EC04H.InPDO>());
            Assert.Equal(4 * Marshal.SizeOf<EC04H_OutPDO>(), Marshal.SizeOf<ETS_EC04H.OutPDO>());

            byte[] cmc = new byte[11];
            BitConverter.GetBytes(123456).CopyTo(cmc, 2);
            Assert.Equal(123456, FromBytes<CMC.InPDO>(cmc).Position_Actual_Value);

            byte[] oht = new byte[9];
            BitConverter.GetBytes((ushort)0xA5A5).CopyTo(oht, 7);
            Assert.Equal(0xA5A5, FromBytes<ETS_OHT.InPDO>(oht).Digital_Input);

            byte[] ec04h = new byte[Marshal.SizeOf<ETS_EC04H.InPDO>()];
            // The second element starts one EC04H_InPDO into the buffer, and Counter_ReadAB sits 4
            // bytes into that element.
            BitConverter.GetBytes(-42).CopyTo(ec04h, Marshal.SizeOf<EC04H_InPDO>() + 4);
            Assert.Equal(-42, FromBytes<ETS_EC04H.InPDO>(ec04h).InPDOs[1].Counter_ReadAB);
        }
    }
}
