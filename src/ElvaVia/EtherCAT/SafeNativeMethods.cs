/*
 * Declares the P/Invoke entry points of the native EtherCAT master, grouped into master, axis,
 * digital I/O and analog I/O calls, together with the flag structs and enums their results map
 * onto. Every declaration resolves its library through the single DllName constant. Each call
 * reports failure through its trailing ref errCode, so callers must pass a variable and check it
 * after the call before trusting the returned value. The error-text lookup is wrapped so that
 * callers get a managed string without handling a buffer themselves.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace ElvaVia.EtherCAT
{
    /// <summary>
    /// P/Invoke layer over the native EtherCAT master library (ElvaViaEtherCAT.dll on Windows,
    /// libElvaViaEtherCAT.so on Linux). The last parameter of every entry point is the error code,
    /// 0 = success; the return value is the data. Commands return a command index, nonzero when
    /// taken and 0 when refused.
    /// </summary>
    public static class SafeNativeMethods
    {
        /// <summary>
        /// Kept without prefix or extension so one constant serves both platforms; renaming the
        /// native file means changing only this value.
        /// </summary>
        private const string DllName = "ElvaViaEtherCAT";

        /// <summary>
        /// 轴状态标志位。Bit0：伺服使能；Bit1：报警；Bit2：运动中。
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct TEcmSxSt_Flags
        {
            /// <summary>
            /// Raw word as returned by ecmSxSt_GetFlags, tested bit by bit: for example 0x0005
            /// means servo enabled and moving with no alarm.
            /// </summary>
            public ushort word;
        }

        /// <summary>
        /// 驱动器数字输入。Bit0：负极限；Bit1：正极限；Bit2：原点。
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct TEcmSxSt_DI
        {
            /// <summary>
            /// Raw word from ecmSxSt_GetDI; a value of 2 means only the positive limit is active,
            /// and 4 means only the origin.
            /// </summary>
            public ushort word;
        }

        /// <summary>
        /// 返回原点状态标志位。Bit0：忙；Bit1：完成；Bit2：错误。
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct TEcmHomeSt_Flags
        {
            /// <summary>
            /// Raw word from ecmHomeSt_GetFlags; after a homing run, 2 means done and 4 means
            /// error.
            /// </summary>
            public ushort word;
        }

        /// <summary>
        /// 轴的动作状态
        /// </summary>
        public enum EEcmMotStateId
        {
            /// <summary>
            /// These numbers are the int that ecmSxSt_GetMotState returns, so they must stay as
            /// they are for a cast to land on the right member.
            /// </summary>
            STOPPED = 0,
            MOVING = 1,
            CONTINUOUS = 2,
            HOMING = 3
        }

        /// <summary>
        /// EtherCAT从站AL状态
        /// </summary>
        public enum EEcAlState
        {
            /// <summary>
            /// Each value is a single bit, so a returned value that combines bits, such as 0x14,
            /// matches no named member and has to be tested by mask.
            /// </summary>
            INIT = 0x01,
            PREOP = 0x02,
            SAFEOP = 0x04,
            OP = 0x08,
            ERROR = 0x10
        }

        #region 主站

        /// <summary>
        /// 打开主站
        /// </summary>
        [DllImport(DllName)]
        public static extern bool ecGn_LoadDevice(ref int errCode);

        /// <summary>
        /// 关闭主站
        /// </summary>
        [DllImport(DllName)]
        public static extern bool ecGn_UnloadDevices(ref int errCode);

        /// <summary>
        /// 写入网络的轴Id列表，返回写入的个数
        /// </summary>
        [DllImport(DllName)]
        public static extern int ecmGn_GetAxisList(int netId, [Out] byte[] axisIds, byte arrayLen, ref int errCode);

        /// <summary>
        /// 轴对应从站的物理地址
        /// </summary>
        [DllImport(DllName)]
        public static extern int ecmGn_AxisToSlaveID(int netId, int axisId, ref int errCode);

        /// <summary>
        /// 轴对应从站的索引
        /// </summary>
        [DllImport(DllName)]
        public static extern int ecmGn_AxisToSlaveIndex(int netId, int axisId, ref int errCode);

        /// <summary>
        /// 从站的AL状态
        /// </summary>
        [DllImport(DllName)]
        public static extern EEcAlState ecSlv_GetAlState_A(int netId, int slaveIndex, ref int errCode);

        /// <summary>
        /// 读取从站CoE SDO对象
        /// </summary>
        [DllImport(DllName)]
        public static extern bool ecSlv_ReadCoeSdo_A(int netId, int slaveIndex, int index, int subIndex,
            int comptAccess, int dataSize, ref int data, ref int errCode);

        /// <summary>
        /// 写入从站CoE SDO对象
        /// </summary>
        [DllImport(DllName)]
        public static extern bool ecSlv_WriteCoeSdo_A(int netId, int slaveIndex, int index, int subIndex,
            int comptAccess, int dataSize, ref int data, ref int errCode);

        /// <summary>
        /// 错误码对应的文字
        /// </summary>
        public static string ecUtl_GetErrorString(int errCode)
        {
            // Capacity is passed as bufferLen, so the native side is told it may write at most 256
            // characters.
            StringBuilder text = new StringBuilder(256);
            // The extern fills the builder in place; with CharSet.Ansi the marshaller converts the
            // native single-byte text into managed characters.
            ecUtl_GetErrorString(errCode, text, text.Capacity);
            return text.ToString();
        }

        /// <summary>
        /// Private, so error text is obtained only through the wrapper above, which owns the buffer
        /// size.
        /// </summary>
        [DllImport(DllName, CharSet = CharSet.Ansi)]
        private static extern void ecUtl_GetErrorString(int errCode, StringBuilder buffer, int bufferLen);

        #endregion

        #region 轴

        /// <summary>
        /// Unlike the commands below, this call returns the state itself, so false alone does not
        /// distinguish a disabled servo from a failed call; errCode decides which it is.
        /// </summary>
        [DllImport(DllName)]
        public static extern bool ecmSxCtl_GetSvon(int netId, int axisId, ref int errCode);

        /// <summary>
        /// The returned word is the one TEcmSxSt_Flags wraps.
        /// </summary>
        [DllImport(DllName)]
        public static extern ushort ecmSxSt_GetFlags(int netId, int axisId, ref int errCode);

        [DllImport(DllName)]
        public static extern ushort ecmSxSt_GetDI(int netId, int axisId, ref int errCode);

        /// <summary>
        /// The int maps onto the values 0 to 3 of EEcmMotStateId.
        /// </summary>
        [DllImport(DllName)]
        public static extern int ecmSxSt_GetMotState(int netId, int axisId, ref int errCode);

        [DllImport(DllName)]
        public static extern double ecmSxSt_GetCurTorque(int netId, int axisId, ref int errCode);

        /// <summary>
        /// source 0：命令位置；1：反馈位置
        /// </summary>
        [DllImport(DllName)]
        public static extern double ecmSxSt_GetPosition(int netId, int axisId, int source, ref int errCode);

        /// <summary>
        /// source 0：命令速度；1：反馈速度
        /// </summary>
        [DllImport(DllName)]
        public static extern double ecmSxSt_GetCurSpeed(int netId, int axisId, int source, ref int errCode);

        /// <summary>
        /// The on flag is passed as an int to match the native signature; as with the other
        /// int-returning commands, the result is a command index where 0 means refused.
        /// </summary>
        [DllImport(DllName)]
        public static extern int ecmSxCtl_SetSvon(int netId, int axisId, int on, ref int errCode);

        [DllImport(DllName)]
        public static extern int ecmSxCtl_ResetAlm(int netId, int axisId, ref int errCode);

        /// <summary>
        /// MoveStart takes a relative distance and MoveToStart an absolute target: starting from
        /// 300, a distance of -200 and a target of 100 end at the same place.
        /// </summary>
        [DllImport(DllName)]
        public static extern int ecmSxMot_MoveStart(int netId, int axisId, double distance, ref int errCode);

        [DllImport(DllName)]
        public static extern int ecmSxMot_MoveToStart(int netId, int axisId, double position, ref int errCode);

        /// <summary>
        /// dir 1：正向；0：负向
        /// </summary>
        [DllImport(DllName)]
        public static extern int ecmSxMot_VMoveStart(int netId, int axisId, int dir, ref int errCode);

        /// <summary>
        /// Both options are ints rather than bools to match the native signature.
        /// </summary>
        [DllImport(DllName)]
        public static extern int ecmSxMot_Stop(int netId, int axisId, int isDecStop, int isWaitCompt, ref int errCode);

        /// <summary>
        /// count tells the native side how many entries to read from axes and positions; axes {0,
        /// 1} with positions {400, -300} send axis 0 to 400 and axis 1 to -300.
        /// </summary>
        [DllImport(DllName)]
        public static extern int ecmMxMot_MoveToStart(int netId, int count, int[] axes, double[] positions, ref int errCode);

        [DllImport(DllName)]
        public static extern int ecmMxMot_Stop(int netId, int count, int[] axes, int option, int mode, ref int errCode);

        /// <summary>
        /// The home mode and the speed pattern are set per axis ahead of ecmHomeMot_MoveStart, and
        /// progress is then read through ecmHomeSt_IsBusy and ecmHomeSt_GetFlags.
        /// </summary>
        [DllImport(DllName)]
        public static extern int ecmHomeCfg_SetMode(int netId, int axisId, int homeMode, ref int errCode);

        [DllImport(DllName)]
        public static extern int ecmHomeCfg_SetSpeedPatt(int netId, int axisId, int speedMode, double workSpeed,
            double accel, double decel, double specVel, ref int errCode);

        /// <summary>
        /// direction 1：正向；0：负向
        /// </summary>
        [DllImport(DllName)]
        public static extern int ecmHomeMot_MoveStart(int netId, int axisId, int direction, ref int errCode);

        /// <summary>
        /// True while a homing run is in progress; once it clears, ecmHomeSt_GetFlags tells whether
        /// the run ended done or in error.
        /// </summary>
        [DllImport(DllName)]
        public static extern bool ecmHomeSt_IsBusy(int netId, int axisId, ref int errCode);

        [DllImport(DllName)]
        public static extern ushort ecmHomeSt_GetFlags(int netId, int axisId, ref int errCode);

        #endregion

        #region 数字量输入输出

        /// <summary>
        /// Returns the physical address of the slave that holds this DI channel, which is the value
        /// the _L calls below take as slvPhysAddr.
        /// </summary>
        [DllImport(DllName)]
        public static extern int ecdiGetSlaveID(int netId, uint channel, ref int errCode);

        /// <summary>
        /// The _L calls address a channel on a given slave by its physical address; here the
        /// channel is an int, while the multi-channel call takes a uint start channel.
        /// </summary>
        [DllImport(DllName)]
        public static extern bool ecdiGetOne_L(int netId, ushort slvPhysAddr, int channel, ref int errCode);

        /// <summary>
        /// Bit i：通道 startChannel+i
        /// </summary>
        [DllImport(DllName)]
        public static extern uint ecdiGetMulti_L(int netId, ushort slvPhysAddr, uint startChannel, byte channelCount, ref int errCode);

        [DllImport(DllName)]
        public static extern int ecdoGetSlaveID(int netId, uint channel, ref int errCode);

        [DllImport(DllName)]
        public static extern bool ecdoGetOne_L(int netId, ushort slvPhysAddr, uint channel, ref int errCode);

        /// <summary>
        /// Uses the same bit layout as the DI multi read: with startChannel 3 and channelCount 5,
        /// bits 0 to 4 of the result are channels 3 to 7.
        /// </summary>
        [DllImport(DllName)]
        public static extern uint ecdoGetMulti_L(int netId, ushort slvPhysAddr, uint startChannel, byte channelCount, ref int errCode);

        [DllImport(DllName)]
        public static extern bool ecdoPutOne_L(int netId, ushort slvPhysAddr, int channel, bool state, ref int errCode);

        /// <summary>
        /// Bit i of states sets channel startChannel+i. For example, startChannel 4, count 4 and
        /// states 0b0110 turn channels 5 and 6 on and channels 4 and 7 off.
        /// </summary>
        [DllImport(DllName)]
        public static extern bool ecdoPutMulti_L(int netId, ushort slvPhysAddr, uint startChannel, byte channelCount, uint states, ref int errCode);

        #endregion

        #region 模拟量输入输出

        /// <summary>
        /// AI and AO channel counts are queried separately.
        /// </summary>
        [DllImport(DllName)]
        public static extern int ecaiGetNumChannels(int netId, ref int errCode);

        [DllImport(DllName)]
        public static extern int ecaiGetSlaveID(int netId, uint channel, ref int errCode);

        [DllImport(DllName)]
        public static extern int ecaiGetSlaveIndex(int netId, uint channel, ref int errCode);

        /// <summary>
        /// The _I calls return the raw integer value and the _F calls a floating value; in
        /// IOHandlerTests a raw -16384 reads as -5.0.
        /// </summary>
        [DllImport(DllName)]
        public static extern int ecaiGetChanVal_I(int netId, uint channel, ref int errCode);

        /// <summary>
        /// Same reading as above, but addressed by slave physical address plus channel instead of
        /// by channel alone.
        /// </summary>
        [DllImport(DllName)]
        public static extern int ecaiGetChanVal_I_L(int netId, ushort slvPhysAddr, int channel, ref int errCode);

        [DllImport(DllName)]
        public static extern double ecaiGetChanVal_F(int netId, uint channel, ref int errCode);

        [DllImport(DllName)]
        public static extern double ecaiGetChanVal_F_L(int netId, ushort slvPhysAddr, int channel, ref int errCode);

        [DllImport(DllName)]
        public static extern int ecaoGetNumChannels(int netId, ref int errCode);

        [DllImport(DllName)]
        public static extern int ecaoGetSlaveID(int netId, uint channel, ref int errCode);

        [DllImport(DllName)]
        public static extern int ecaoGetSlaveIndex(int netId, uint channel, ref int errCode);

        /// <summary>
        /// Reads an AO channel's output value, unlike the ecai calls, which read inputs.
        /// </summary>
        [DllImport(DllName)]
        public static extern int ecaoGetOutValue_I(int netId, uint channel, ref int errCode);

        /// <summary>
        /// Returns bool success rather than a command index, unlike the axis commands.
        /// </summary>
        [DllImport(DllName)]
        public static extern bool ecaoSetChanVal_I(int netId, uint channel, int value, ref int errCode);

        #endregion
    }
}
