using System.Runtime.InteropServices;

namespace ElvaVia.EtherCAT.Slave
{
    /// <summary>
    /// Pack = 1 lays the fields out with no padding. InPDO is 2+4+4+1 = 11 bytes and OutPDO is
    /// 2+4+4+1 = 11 bytes. Field order and widths must follow the drive's process-data mapping
    /// exactly. Inserting or reordering a field shifts every value after it.
    /// </summary>
    public class CMC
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
            /// 实际速度反馈Velocity Actual Value(0x606C)
            /// </summary>
            public int Velocity_Actual_Value;
            /// <summary>
            /// 操作模型反馈Modes of Operation Display(0x6061)
            /// </summary>
            public byte Modes_of_Operation_Display;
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
            /// 目标速度：Target Velocity(0x60FF)
            /// </summary>
            public int Target_Velocity;
            /// <summary>
            /// 操作模式：Modes of Operation(0x6060)
            /// </summary>
            public byte Modes_of_Operation;
        }
    }
}
