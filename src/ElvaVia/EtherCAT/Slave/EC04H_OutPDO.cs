using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ElvaVia.EtherCAT.Slave
{
    /// <summary>
    /// EC04H OutPut PDO structure
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EC04H_OutPDO
    {
        /// <summary>
        /// With Pack = 1, the field order and sizes must match the device's output PDO mapping
        /// exactly.
        /// </summary>
        public Int32 Counter_DefaultAB;
        public Int16 Counter_DefaultZ;
        public UInt16 Latch_ReadLatchIndex;
        public UInt16 CMP_StartAddress;
        public UInt16 CMP_ListNumber; //The number of CMP List that needs to be uploading
        /// <summary>
        /// The array is marshalled inline as exactly 10 Int32 values. It must be assigned an array
        /// of length 10 before marshalling.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public Int32[] CMP_Couter; //The counter that the CMP count to, With enable it, refresh this counter, and set 0x1602.01 [New the counter]
        public UInt16 CMP_ListUpTrigger;
    }
}
