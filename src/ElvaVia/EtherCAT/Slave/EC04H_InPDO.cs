using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ElvaVia.EtherCAT.Slave
{
    /// <summary>
    /// EC04H Input PDO structure
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EC04H_InPDO
    {
        /// <summary>
        /// Pack = 1 removes padding, so the field order and sizes must match the device's input PDO
        /// byte for byte.
        /// </summary>
        public Int32 Counter_DisplayDefaultAB; //encoder feedback pulse
        public Int32 Counter_ReadAB;
        public Int16 Counter_DisplayDefaultZ;
        public Int16 Counter_ReadZ;
        /// <summary>
        /// The 16-bit fields sit between 32-bit fields without any alignment gaps because of Pack =
        /// 1.
        /// </summary>
        public UInt16 Latch_LatchIndex;
        public Int32 Latch_LatchCounter; //Readed latch counter (HW latch2 trigger AB counter value)
        public UInt16 CMP_Index; //CMP count, currently feedback 0xF480*/
        public Int32 CMP_Value; //CMP trigger function counting value
        public UInt16 CMP_ResponseTrigger; //CMP trigger event happened for RX PDO index in the related Comp List.
    }
}
