/*
 * Wraps four device PDO records into one input block and one output block, each marshalled as a
 * contiguous fixed-length array with one-byte packing.
 */
using System.Runtime.InteropServices;

namespace ElvaVia.EtherCAT.Slave
{
    public class ETS_EC04H
    {
  
        /// <summary>
        /// 输入PDO-TxPDO1结构体
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct InPDO
        {
            /// <summary>
            /// SizeConst makes the marshalled block four elements long, so its native size is four
            /// times that of one element.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public EC04H_InPDO[] InPDOs;  
        }

        /// <summary>
        /// 输出PDO-RxPDO1结构体
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct OutPDO
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public EC04H_OutPDO[] OutPDOs;
        }

        
    }
}
