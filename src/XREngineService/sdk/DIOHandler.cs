/*
 * Wraps the digital input and output functions of an EtherCAT network as static methods that
 * report through HandleResult instead of throwing. Every method follows one pattern: an error code
 * starting at 0 is passed by reference to a SafeNativeMethods call. The code and the call's return
 * value then go to HandleResultUtils.BuildHandleResult, which sets IsSuccess only for code 0 and
 * otherwise fills Message from the native error text. The multi-channel reads unpack the native
 * 32-bit word into one ChannelStatus per requested channel, while the multi-channel write takes an
 * already packed word and passes it on as is.
 */
using BradeTra.model;
using BradeTra.result;
using ElvaVia.EtherCAT;
using System;
using System.Collections.Generic;
using XREngineService.utils;

namespace XREngineService.sdk
{
    /// <summary>
    /// Stateless: it has no fields, so calls can run in any order and share nothing but the netId
    /// each caller passes.
    /// </summary>
    public  static class DIOHandler
    {

       
        #region 数字量输入
        /// <summary>
        /// 返回DI通道对应的从属物理地址,传入驱动提供的监控状态路线对应的传入参数diChannel,此接口将返回对应的物理地址
        ///                                 此接口适用于腔体内部编码器/反射镜等驱动器和运动控制卡
        /// @param[in]   dwNetworkID 调用comi_InitMaster返回的网络ID
        /// @param[in]   diChannel DI通道。协议规定的八个数字通道功能定义如下：
        ///            Bit0：伺服使能反馈；
        ///            Bit1：正极限反馈；
        ///            Bit2：负极限反馈；
        ///            Bit3：原点反馈；
        ///            Bit4：伺服报警反馈；
        ///            Bit5：到位反馈；
        ///            Bit6：伺服Ready反馈；
        ///            Bit7：预留；             
        /// @param[out]   pErrType 错误类型： 
        ///        处理时间判断含义
        ///       		0：成功。
        ///       	    8：ERR_INVALID_ARRAY_SIZE：数组大小无效。
        ///       	    10：ERR_INVALID_NETWORK_ID：网络ID无效，IMC在线参数刷新时，welredex_InitMaster是否已正常执行。
        ///       	    17：ERR_SLAVE_NOT_SUPPORTED：IO协议从事物理地址从站不支持。
        ///       	    21：ERR_INVALID_PARAMETER：IO协议核心层传入的参数无效。
        ///       	    24：ERR_BUFFERTOOSMALL：IO协议核心层所收到的数据，小于IO协议约定扩展字节数。
        ///       	    25：ERR_TOO_MUCH_DATA：IO协议核心层数据过大。
        ///       	    26：XNL_SLAVE_PERSONALITY_UNKNOWN: IO协议核心层报错，从站功能类型未知。
        ///       	    27：ERR_OUT_OF_MEMORY.。
        /// @return                   BYTE，成功返回对应的从属物理地址，失败返回0xFFFF
        /// </summary>
        public static HandleResult<int> GetDISlaveIDByChannel(int netId, uint diChannel)
        {
            // Stays 0 unless the native call writes an error into it, and 0 is the only value
            // BuildHandleResult treats as success.
            int pErrType = 0;

            // Exceptions from the native call are caught and replaced by a failed result with a
            // fixed message and a default Data of 0.
            try
            {
                // Returns the slave for a network-wide DI channel number; the returned value is
                // placed in Data whether or not pErrType signals an error.
                int result = SafeNativeMethods.ecdiGetSlaveID(netId, diChannel, ref pErrType);
                return HandleResultUtils.BuildHandleResult<int>(pErrType, result);
            }
            catch (Exception e)
            {
                return HandleResultUtils.ErrorResult<int>("根据通道号查询物理地址报错！");
            }
        }

        /// <summary>
        /// 查询单个的数字输入状态,查询单个通道的数字输入状态
        ///                                            此函数仅适用于定义了watchdog通道用途的路线。
        /// @param[in]   dwNetworkID： 网络ID
        ///      uSlvPhysAddr：从属物理地址
        ///      diChannel：DI通道。
        /// @param[out]   pErrType: 错误类型。
        /// @return bool：返回数字量输入通道的值
        /// </summary>
        public static HandleResult<bool> GetOneDIStatus(int netId, UInt16 slvPhysAddr, int diChannel)
        {
            int pErrType = 0;

            try
            {
                // Reads one input bit on the slave at slvPhysAddr; the bool returned is the
                // channel state, not a success flag, and is placed into Data.
                bool result = SafeNativeMethods.ecdiGetOne_L(netId, slvPhysAddr, diChannel, ref pErrType);
                return HandleResultUtils.BuildHandleResult<bool>(pErrType, result);
            }
            catch (Exception e)
            {
                // On an exception Data is false, the default for bool, which looks the same as an
                // inactive input unless IsSuccess is checked.
                return HandleResultUtils.ErrorResult<bool>("查询单个通道的数字输入状态报错！");
            }
        }

        /// <summary>
        /// 查询多个的数字输入状态,PMAC1运动控制卡上的八个数字量输出通道对应协议规定的bit位，与每个状态之间是bit位的对应关系。此函数仅适用于定义了watchdog通道用途
        /// @param[in]   dwNetworkID： 网络ID
        ///      uSlvPhysAddr：从属物理地址
        ///      uStartChannel：返回从哪一个数字通道开始查询起。
        ///      iChannelCount：从uStartChannel通道开始查询接口提供的通道数
        /// @param[out]   pErrType: 错误类型。
        ///              处理时间判断含义
        ///       		0：成功。
        ///       	    8：ERR_INVALID_ARRAY_SIZE：数组大小无效。
        ///       	    10：ERR_INVALID_NETWORK_ID：网络ID无效，IMC在线参数刷新时，welredex_InitMaster是否已正常执行。
        ///       	    17：ERR_SLAVE_NOT_SUPPORTED：IO协议从事物理地址从站不支持。
        ///       	    21：ERR_INVALID_PARAMETER：IO协议核心层传入的参数无效。
        ///       	    24：ERR_BUFFERTOOSMALL：IO协议核心层所收到的数据，小于IO协议约定扩展字节数。
        ///       	    25：ERR_TOO_MUCH_DATA：IO协议核心层数据过大。
        ///       	    26：XNL_SLAVE_PERSONALITY_UNKNOWN: IO协议核心层报错，从站功能类型未知。
        ///       	    27：ERR_OUT_OF_MEMORY.。
        /// @return DWORD：返回数字量输入通道的值
        /// </summary>
        public static HandleResult<List<ChannelStatus>> GetMultiDIStatus(int netId, UInt16 slvPhysAddr, UInt32 startChannel, byte channelCount)
        {
            int pErrType = 0;

            try
            {
                // The native call returns the requested inputs as one 32-bit word, which the loop
                // below reads with startChannel at bit 0.
                UInt32 result = SafeNativeMethods.ecdiGetMulti_L(netId, slvPhysAddr, startChannel, channelCount, ref pErrType);
                // The list is built before the error code is examined, so even on failure it holds
                // channelCount entries decoded from whatever word came back.
                List<ChannelStatus> data = new List<ChannelStatus>();
                // Cast once so that the channel numbers in the output can be formed by plain int
                // addition.
                int start = (int)startChannel;
                // A channelCount of 0 skips the loop and yields an empty list; otherwise one entry
                // per channel is added in ascending channel order.
                for (int channel = 0; channel < channelCount; channel++)
                {
                    ChannelStatus status = new ChannelStatus();
                    // ChannelNo is the absolute channel number, while the loop counter is only the
                    // bit position inside the returned word.
                    status.ChannelNo = start+channel;
                    // Worked example: startChannel 8, channelCount 3 and a returned word of 5
                    // (binary 101) give channel 8 true, channel 9 false and channel 10 true.
                    status.Status = ((result >> channel) & 1) == 1;
                    data.Add(status);
                }
                // Passing the list as Data keeps it available on failure too, with IsSuccess false
                // and Message taken from the native error text.
                return HandleResultUtils.BuildHandleResult<List<ChannelStatus>>(pErrType, data);
            }
            catch (Exception e)
            {
                // Here Data is null rather than an empty list, so callers must check IsSuccess
                // before iterating.
                return HandleResultUtils.ErrorResult<List<ChannelStatus>>("查询多个通道的数字输入状态报错！");
            }
        }



        #endregion

        #region 数字量输出
        
        /// <summary>
        /// 返回DO通道对应的从属物理地址,传入驱动提供的控制保护用途对应的通道传入参数uChannel,此接口将返回对应的物理地址
        ///                                       此接口仅针对于控制针对不同的应用场景定义了不同的协议的运动控制卡。（例如PMAC1/PMAC2）
        /// @param[in]   welredex_InitMaster返回的网络ID
        ///      uChannel，DO通道。协议规定的八个数字通道功能定义如下：
        ///          Bit0：伺服使能控制；
        ///          Bit1：正极限反馈；
        ///          Bit2：负极限反馈；
        ///          Bit3：原点反馈；
        ///          Bit4：伺服报警反馈；
        ///          Bit5：伺服急停命令；
        ///          Bit6：伺服故障复位；
        ///          Bit7：伺服Ready反馈；
        /// @param[out]   pErrType: 错误类型。
        /// 处理时间判断含义
        /// 0：成功。
        /// 8：ERR_INVALID_ARRAY_SIZE：数组大小无效。
        /// 10：ERR_INVALID_NETWORK_ID：网络ID无效
        /// 17：ERR_SLAVE_NOT_SUPPORTED：IO协议从事物理地址从站不支持。
        /// 21：ERR_INVALID_PARAMETER：IO协议核心层传入的参数无效。
        /// 24：ERR_BUFFERTOOSMALL：IO协议核心层所收到的数据，小于IO协议约定扩展字节数。
        /// 25：ERR_TOO_MUCH_DATA：IO协议核心层数据过大。
        /// 26：XNL_SLAVE_PERSONALITY_UNKNOWN: IO协议核心层报错，从站功能类型未知。
        /// 27：ERR_OUT_OF_MEMORY
        /// @return                   BYTE，成功返回对应的从属物理地址，失败返回0xFFFF
        /// </summary>
        /// <param name="netId">网络ID</param>
        /// <param name="channel">通道号</param>
        public static HandleResult<int> GetDOSlaveIDByChannel(int netId, uint channel)
        {
            int pErrType = 0;

            try
            {
                // Looks up the slave for a network-wide DO channel number, mirroring
                // GetDISlaveIDByChannel; the error code and the return value are combined the same
                // way.
                int result = SafeNativeMethods.ecdoGetSlaveID(netId, channel, ref pErrType);
                return HandleResultUtils.BuildHandleResult<int>(pErrType, result);
            }
            catch (Exception e)
            {
                return HandleResultUtils.ErrorResult<int>("根据通道号查询物理地址报错！");
            }
        }

        /// <summary>
        /// 查询单个的数字输出状态,查询单个从属通道的数字输出状况
        ///                                            此函数仅适用于定义了watchdog通道用途的路线。
        /// @param[in]   netId： 网络ID
        ///      slvPhysAddr：从属物理地址
        ///      channel：DO通道。
        /// @param[out]   pErrType: 错误类型。
        /// 0：成功；
        /// 8、ERR_INVALID_ARRAY_SIZE：数组大小无效；
        /// 10、ERR_INVALID_NETWORK_ID：网络ID无效
        /// 17、ERR_SLAVE_NOT_SUPPORTED：从事物理地址从站不支持；
        /// 21、ERR_INVALID_PARAMETER：传入的参数无效
        /// 22、XNL_SLAVE_PERSONALITY_UNKNOWN：从站功能未知；
        /// 28、EC_E_TIMEOUT：超时。
        /// @return                   bool，DO通道值
        /// </summary>
        /// <param name="netId">网络ID</param>
        /// <param name="slvPhysAddr">从属物理地址</param>
        /// <param name="channel">通道号</param>
        public static HandleResult<bool> GetOneDOStatus(int netId, UInt16 slvPhysAddr, UInt32 channel)
        {

            int pErrType = 0;

            try
            {
                // Reads back one output bit on the addressed slave; unlike GetOneDIStatus, the
                // channel here is a UInt32 passed straight to the native call.
                bool result = SafeNativeMethods.ecdoGetOne_L(netId, slvPhysAddr, channel, ref pErrType);
                return HandleResultUtils.BuildHandleResult<bool>(pErrType, result);
            }
            catch (Exception e)
            {
                // The exception path leaves Data false, so a false output state means something
                // only when IsSuccess is true.
                return HandleResultUtils.ErrorResult<bool>("查询单个通道的数字输出状态报错！");
            }
        }


        /// <summary>
        /// 查询多个的数字输出状态,PMAC1运动控制卡上的八个数字量输出通道对应协议规定的bit位，与每个状态之间是bit位的对应关系。此函数仅适用于定义了watchdog通道用途
        /// @param[in]   netId： 网络ID
        ///      slvPhysAddr：从属物理地址
        ///      startChannel：返回从哪一个数字通道开始查询起。
        ///      channelCount：从startChannel通道开始查询接口提供的通道数
        /// @param[out]   pErrType: 错误类型。
        ///处理时间判断含义
        ///       		0：成功。
        ///       	    8：ERR_INVALID_ARRAY_SIZE：数组大小无效。
        ///       	    10：ERR_INVALID_NETWORK_ID：网络ID无效，IMC在线参数刷新时，welredex_InitMaster是否已正常执行。
        ///       	    17：ERR_SLAVE_NOT_SUPPORTED：IO协议从事物理地址从站不支持。
        ///       	    21：ERR_INVALID_PARAMETER：IO协议核心层传入的参数无效。
        ///       	    24：ERR_BUFFERTOOSMALL：IO协议核心层所收到的数据，小于IO协议约定扩展字节数。
        ///       	    25：ERR_TOO_MUCH_DATA：IO协议核心层数据过大。
        ///       	    26：XNL_SLAVE_PERSONALITY_UNKNOWN: IO协议核心层报错，从站功能类型未知。
        ///       	    27：ERR_OUT_OF_MEMORY
        /// @return DWORD：返回数字量输出通道的值
        /// </summary>
        public static HandleResult<List<ChannelStatus>> GetMultiDOStatus(int netId, UInt16 slvPhysAddr, UInt32 startChannel, byte channelCount)
        {

            int pErrType = 0;

            try
            {
                // Same layout as the input read: bit 0 of the returned word is startChannel, and
                // each higher bit is the next channel.
                UInt32 result = SafeNativeMethods.ecdoGetMulti_L(netId, slvPhysAddr, startChannel, channelCount, ref pErrType);

                List<ChannelStatus> data = new List<ChannelStatus>();
                int start = (int)startChannel;
                // Decodes exactly as GetMultiDIStatus does; for startChannel 0, channelCount 4 and
                // a word of 12 (binary 1100) the entries are 0 false, 1 false, 2 true, 3 true.
                for (int channel = 0; channel < channelCount; channel++)
                {
                    ChannelStatus status = new ChannelStatus();
                    status.ChannelNo = start + channel;
                    status.Status = ((result >> channel) & 1) == 1;
                    data.Add(status);
                }
                // A nonzero pErrType still returns the decoded list in Data alongside IsSuccess
                // false.
                return HandleResultUtils.BuildHandleResult<List<ChannelStatus>>(pErrType, data);
            }
            catch (Exception e)
            {
                // Data is null on this path, as in the input version.
                return HandleResultUtils.ErrorResult<List<ChannelStatus>>("查询多个通道的数字输入状态报错！");
            }
        }
                
                
        /// <summary>
        /// 设置单个输出通道的数字输出状态
        ///                                           设置从属设备上数字通道的输出值
        /// @param[in]   netId： 网络ID
        ///      slvPhysAddr： 从属物理地址
        ///      channel：DO通道，DO通道与接口术语中监控状态内的一一对应关系。
        ///      OutState   输出的值
        /// @param[out]   pErrType: 错误类型。
        ///处理时间判断含义
        ///       		0：成功。
        ///       	    8：ERR_INVALID_ARRAY_SIZE：数组大小无效。
        ///       	    10：ERR_INVALID_NETWORK_ID：网络ID无效，IMC在线参数刷新时，welredex_InitMaster是否已正常执行。
        ///       	    17：ERR_SLAVE_NOT_SUPPORTED：IO协议从事物理地址从站不支持。
        ///       	    21：ERR_INVALID_PARAMETER：IO协议核心层传入的参数无效。
        ///       	    24：ERR_BUFFERTOOSMALL：IO协议核心层所收到的数据，小于IO协议约定扩展字节数。
        ///       	    25：ERR_TOO_MUCH_DATA：IO协议核心层数据过大。
        ///       	    26：XNL_SLAVE_PERSONALITY_UNKNOWN: IO协议核心层报错，从站功能类型未知。
        ///       	    27：ERR_OUT_OF_MEMORY
        /// @return
        /// 1、成功；
        /// 2、失败，error为错误码
        /// </summary>
        /// <param name="netId">网络ID</param>
        /// <param name="slvPhysAddr">从属物理地址</param>
        /// <param name="channel">DO通道</param>
        /// <param name="OutState">输出状态</param>
        public static HandleResult<bool> PutOneDOStatus(int netId, UInt16 slvPhysAddr, int channel, bool  OutState)
        {
            int pErrType = 0;

            try
            {
                // OutState is the level to drive on that one channel; the native bool result only
                // goes into Data, while IsSuccess depends solely on pErrType.
                bool result = SafeNativeMethods.ecdoPutOne_L(netId, slvPhysAddr, channel, OutState, ref pErrType);
                return HandleResultUtils.BuildHandleResult<bool>(pErrType, result);
            }
            catch (Exception e)
            {
                // An exception produces IsSuccess false with Data false, so the requested output
                // state should not be assumed applied.
                return HandleResultUtils.ErrorResult<bool>("设置单个输出通道的数字输出状态报错！");
            }
        }


        /// <summary>
        /// 设置多个输出通道的数字输出状态
        ///                                           设置从属设备上数字通道的输出值
        /// @param[in]   netId： 网络ID
        ///      slvPhysAddr： 从属物理地址
        ///      startChannel：输出从哪一个数字通道开始输出起。
        ///      channelCount：从startChannel通道开始输出接口提供的通道数
        ///      dwOutStates   输出的值
        /// @param[out]   pErrType: 错误类型。处理时间判断含义
        ///       		0：成功。
        ///       	    8：ERR_INVALID_ARRAY_SIZE：数组大小无效。
        ///       	    10：ERR_INVALID_NETWORK_ID：网络ID无效，IMC在线参数刷新时，welredex_InitMaster是否已正常执行。
        ///       	    17：ERR_SLAVE_NOT_SUPPORTED：IO协议从事物理地址从站不支持。
        ///       	    21：ERR_INVALID_PARAMETER：IO协议核心层传入的参数无效。
        ///       	    24：ERR_BUFFERTOOSMALL：IO协议核心层所收到的数据，小于IO协议约定扩展字节数。
        ///       	    25：ERR_TOO_MUCH_DATA：IO协议核心层数据过大。
        ///       	    26：XNL_SLAVE_PERSONALITY_UNKNOWN: IO协议核心层报错，从站功能类型未知。
        ///       	    27：ERR_OUT_OF_MEMORY
        /// @return
        /// 1、成功；
        /// 2、失败，error为错误码
        /// </summary>
        /// <param name="netId">网络ID</param>
        /// <param name="slvPhysAddr">从属物理地址</param>
        /// <param name="startChannel">起始DO通道</param>
        /// <param name="channelCount">通道数</param>
        /// <param name="dwOutStates">输出值</param>
        public static HandleResult<bool> PutMultiDOStatus(int netId, UInt16 slvPhysAddr, UInt32 startChannel, byte channelCount, UInt32 dwOutStates)
        {
            int pErrType = 0;

            try
            {
                // dwOutStates is handed to the native call unchanged; unlike the multi-channel
                // reads, this method does no bit packing or unpacking, so the caller must supply
                // the packed word for channelCount channels from startChannel.
                bool result = SafeNativeMethods.ecdoPutMulti_L(netId, slvPhysAddr, startChannel, channelCount, dwOutStates, ref pErrType);
                // As with the single write, only pErrType decides IsSuccess, and the native bool
                // is kept in Data.
                return HandleResultUtils.BuildHandleResult<bool>(pErrType, result);
            }
            catch (Exception e)
            {
                // On an exception Data is false and Message is the fixed text; nothing indicates
                // which outputs, if any, changed.
                return HandleResultUtils.ErrorResult<bool>("设置多个输出通道的数字输出状态报错！");
            }

        }
        #endregion
    }
}
