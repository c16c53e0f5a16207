using System.Runtime.InteropServices;

namespace ElvaVia.EtherCAT.Slave
{
    /// <summary>
    /// Both structs use Pack = 1, so fields follow each other with no padding. InPDO is 2+4+1+2 = 9
    /// bytes and OutPDO is 2+4+1 = 7 bytes. Field order and types must match the drive's
    /// process-data mapping byte for byte, or every later field reads shifted data.
    /// </summary>
    public class ETS_OHT
    {
        /// <summary>
        /// 输入PDO结构体
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct InPDO
        {
            /// <summary>
            /// 状态字Status Word(0x6041)
            /// </summary>
            public ushort Status_Word;
            /// <summary>
            /// 实际位置反馈Position Actual Value(0x6064)
            /// </summary>
            public int Position_Actual_Value;
            /// <summary>
            /// 操作模型反馈Modes of Operation Display(0x6061)
            /// </summary>
            public byte Modes_of_Operation_Display;
            /// <summary>
            /// 数字量输入
            /// </summary>
            public ushort Digital_Input;
        }

        /// <summary>
        /// 输出PDO结构体
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct OutPDO
        {
            /// <summary>
            /// 控制字：Control Word(0x6040)
            /// </summary>
            public ushort Control_Word;
            /// <summary>
            /// 目标位置：Target Position(0x607A)
            /// </summary>
            public int Target_Position;
            /// <summary>
            /// 操作模式：Modes of Operation(0x6060)
            /// </summary>
            public byte Modes_of_Operation;
        }
    }
}
