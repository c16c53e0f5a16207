/*
 * Exposes the analog input and output channels and the CoE object dictionary of an EtherCAT
 * network as static calls that report failures through HandleResult instead of throwing. Each
 * method starts an error code at 0 and passes it by reference to one SafeNativeMethods function.
 * It then hands that code, with the function's return value where there is one, to
 * HandleResultUtils.BuildHandleResult, which marks the result successful only when the code is
 * still 0 and otherwise fills Message from the native error-string lookup. Channels are addressed
 * either by a network-wide channel number or, in the overloads taking slvPhysAddr, by a slave's
 * physical address plus a channel on that slave. Nothing is cached between calls; the caller
 * supplies netId every time.
 */
using System;
using BradeTra.result;
using ElvaVia.EtherCAT;
using XREngineService.utils;

namespace XREngineService.sdk
{
    /// <summary>
    /// Holds no fields, so its methods share no state and may be called in any order; each depends
    /// only on the netId and channel arguments passed to the native layer.
    /// </summary>
    public static class AIOHandler
    {
        /// <summary>
        /// 返回相连的模拟AI通道数。
        /// @param[in]  welredex_InitMasterM1返回的网络ID
        /// @param[out] pNumChannels 输出相连的模拟AI通道数
        /// @return 
        /// Success       ： 0 
        /// Error, 非0 ：1、ERR_INVALID_ARRAY_SIZE：数组大小无效；
        ///                         2、ERR_INVALID_NETWORK_ID：网络ID无效
        ///                         3、ERR_SLAVE_NOT_SUPPORTED：从事物理地址从站不支持；
        ///                         4、ERR_INVALID_PARAMETER：传入的参数无效
        ///                         5、XNL_SLAVE_PERSONALITY_UNKNOWN：从站功能未知。
        /// </summary>
        public static HandleResult<int> GetAIChannelsNum(int netId)
        {
           
            // Starts at 0 so that, if the native call leaves it untouched, BuildHandleResult
            // treats the read as a success.
            int errorType = 0;
            // Any exception from the native call, such as a missing entry point, or from building
            // the result is turned into a failed HandleResult carrying only the fixed message
            // below, with Data left at its default.
            try
            {
                // The count comes back as the return value while errors arrive through errorType;
                // both are forwarded, so a failed call still exposes whatever count the native
                // side returned in Data.
                int channelCount = SafeNativeMethods.ecaiGetNumChannels(netId, ref errorType);
                return HandleResultUtils.BuildHandleResult<int>(errorType, channelCount);
            }
            catch (Exception e)
            {
                // Data is 0 here, the default for int, so callers must check IsSuccess rather than
                // treat 0 as zero channels.
                return HandleResultUtils.ErrorResult<int>("返回相连的模拟AI通道数报错！");
            }
        }

        /// <summary>
        /// Looks up the slave ID that owns an AI channel. The native call returns the ID.
        /// </summary>
        public static HandleResult<int> GetAISlaveIDByChannel(int netId,uint aiChannel)
        {
          
            int errorType = 0;
            try
            {
                // The owning slave ID is returned through Data; on a nonzero errorType the result
                // is still built with this returned ID, but IsSuccess is false.
                int slaveId = SafeNativeMethods.ecaiGetSlaveID(netId, aiChannel, ref errorType);
                return HandleResultUtils.BuildHandleResult<int>(errorType, slaveId);
            }
            catch (Exception e)
            {
                return HandleResultUtils.ErrorResult<int>("查询目标通道号的从属物理地址报错！");
            }
        }

        /// <summary>
        /// Same pattern as the ID lookup, but asks the native layer for the slave's index rather
        /// than its ID, which is a separate identifier.
        /// </summary>
        public static HandleResult<int> GetAISlaveIndexByChannel(int netId, uint aiChannel)
        {

            int errorType = 0;
            try
            {
                int slaveIndex = SafeNativeMethods.ecaiGetSlaveIndex(netId, aiChannel, ref errorType);
                return HandleResultUtils.BuildHandleResult<int>(errorType, slaveIndex);
            }
            catch (Exception e)
            {
                return HandleResultUtils.ErrorResult<int>("查询目标通道号的从属索引报错！");
            }
        }

        /// <summary>
        /// 获取AI通道值输入值
        /// @param[in]     netId                          网络ID
        /// @param[in]     aiChannel                      AI通道
        /// @param[out]    value                          AI通道输入值
        /// </summary>
        public static HandleResult<int> GetAIChannelLValue(int netId, uint aiChannel)
        {
            int errorType = 0;
            try
            {
                // Reads the channel as a raw integer; addressing is by network-wide channel
                // number, so no slave address is needed.
                int value = SafeNativeMethods.ecaiGetChanVal_I(netId, aiChannel, ref errorType);
                return HandleResultUtils.BuildHandleResult<int>(errorType, value);
            }
            catch (Exception e)
            {
                return HandleResultUtils.ErrorResult<int>("获取AI通道值报错！");
            }
        }

        /// <summary>
        /// 获取AI通道值输入值
        /// @param[in]     netId                          网络ID
        /// @param[in]     slvPhysAddr                    从属物理地址
        /// @param[in]     aiChannel                      AI通道
        /// @param[out]    value                          AI通道输入值
        /// </summary>
        public static HandleResult<int> GetAIChannelLValue(int netId, UInt16 slvPhysAddr, int aiChannel)
        {
            int errorType = 0;
            try
            {
                // The _L variant addresses the channel relative to the slave at slvPhysAddr; here
                // the channel is a signed int, unlike the uint of the network-wide overload.
                int value = SafeNativeMethods.ecaiGetChanVal_I_L(netId, slvPhysAddr, aiChannel, ref errorType);
                return HandleResultUtils.BuildHandleResult<int>(errorType, value);
            }
            catch (Exception e)
            {
                return HandleResultUtils.ErrorResult<int>("获取AI通道值报错！");
            }
        }

        /// <summary>
        /// The float read returns the value itself and reports the error through the ref argument,
        /// as the integer reads do.
        /// </summary>
        public static HandleResult<double> GetAIChannelFValue(int netId, UInt16 slvPhysAddr, int aiChannel)
        {
            int errorType = 0;
            try
            {
                // Reads the same channel as a floating-point value; the returned double is passed
                // through unchanged, with no conversion in this method.
                double resultValue = SafeNativeMethods.ecaiGetChanVal_F_L(netId, slvPhysAddr, aiChannel, ref errorType);
                return HandleResultUtils.BuildHandleResult<double>(errorType, resultValue);
            }
            catch (Exception e)
            {
                return HandleResultUtils.ErrorResult<double>("获取AI通道值报错！");
            }
        }

        /// <summary>
        /// Network-wide counterpart of the float read above, taking one uint channel number instead
        /// of a slave address and a local channel.
        /// </summary>
        public static HandleResult<double> GetAIChannelFValue(int netId, uint aiChannel)
        {
            int errorType = 0;
            try
            {
                double resultValue = SafeNativeMethods.ecaiGetChanVal_F(netId, aiChannel, ref errorType);
                return HandleResultUtils.BuildHandleResult<double>(errorType, resultValue);
            }
            catch (Exception e)
            {
                return HandleResultUtils.ErrorResult<double>("获取AI通道值报错！");
            }
        }


        #region  模拟AO通道操作

        /// <summary>
        /// 返回相连的模拟AO通道数。
        /// @param[in]  welredex_InitMasterM1返回的网络ID
        /// @param[out] pNumChannels 输出相连的模拟AO通道数
        /// @return 
        /// Success       ： 0 
        /// Error, 非0 ：1、ERR_INVALID_ARRAY_SIZE：数组大小无效；
        ///                         2、ERR_INVALID_NETWORK_ID：网络ID无效
        ///                         3、ERR_SLAVE_NOT_SUPPORTED：从事物理地址从站不支持；
        ///                         4、ERR_INVALID_PARAMETER：传入的参数无效
        ///                         5、XNL_SLAVE_PERSONALITY_UNKNOWN：从站功能未知。
        /// </summary>
        public static HandleResult<int> GetAOChannelsNum(int netId)
        {

            // Holds the error type written by the native call.
            int errorType = 0;
            try
            {
                // Counts the analog output channels the same way the AI count does, returning the
                // number through Data.
                int channelCount = SafeNativeMethods.ecaoGetNumChannels(netId, ref errorType);
                return HandleResultUtils.BuildHandleResult<int>(errorType, channelCount);
            }
            catch (Exception e)
            {
                return HandleResultUtils.ErrorResult<int>("返回相连的模拟AI通道数报错！");
            }
        }

        public static HandleResult<int> GetAOSlaveIDByChannel(int netId, uint aoChannel)
        {

            int errorType = 0;
            try
            {
                // Resolves which slave owns the given AO channel; the returned ID is kept in Data
                // even when errorType reports failure.
                int slaveId = SafeNativeMethods.ecaoGetSlaveID(netId, aoChannel, ref errorType);
                return HandleResultUtils.BuildHandleResult<int>(errorType, slaveId);
            }
            catch (Exception e)
            {
                return HandleResultUtils.ErrorResult<int>("查询目标通道号的从属索引报错！");
            }
        }

        public static HandleResult<int> GetAOSlaveIndexByChannel(int netId, uint aoChannel)
        {

            int errorType = 0;
            try
            {
                int slaveIndex = SafeNativeMethods.ecaoGetSlaveIndex(netId, aoChannel, ref errorType);
                return HandleResultUtils.BuildHandleResult<int>(errorType, slaveIndex);
            }
            catch (Exception e)
            {
                return HandleResultUtils.ErrorResult<int>("查询目标通道号的从属索引报错！");
            }
        }

        /// <summary>
        /// 获取AO通道值值
        /// @param[in]     netId                         网络ID
        /// @param[in]     aoChannel                     AO通道
        /// @param[out]    value                         AO通道输出值
        /// </summary>
        public static HandleResult<int> GetAOChannelValue(int netId, uint aoChannel)
        {
            int errorType = 0;
            try
            {
                // Reads the AO channel's integer output value, the same integer form that
                // SetAOChannelValue writes.
                int value = SafeNativeMethods.ecaoGetOutValue_I(netId, aoChannel, ref errorType);
                return HandleResultUtils.BuildHandleResult<int>(errorType, value);
            }
            catch (Exception e)
            {
                return HandleResultUtils.ErrorResult<int>("获取AO通道值报错！");
            }
        }


        /// <summary>
        /// 设置AO通道的输出值
        /// @param[in]     netId                         网络ID
        /// @param[in]     aoChannel                     AO通道
        /// @param[in]     outData                       设置AO通道输出值
        /// </summary>
        public static HandleResult<bool> SetAOChannelValue(int netId, uint aoChannel, int outData)
        {
            int errorType = 0;
            try
            {
                // The native setter reports a bool and gives errors through errorType; only
                // errorType decides IsSuccess and the bool goes into Data, so a false here with
                // errorType 0 still yields IsSuccess true.
                bool resultValue = SafeNativeMethods.ecaoSetChanVal_I(netId, aoChannel,outData, ref errorType);
                return HandleResultUtils.BuildHandleResult<bool>(errorType, resultValue);
            }
            catch (Exception e)
            {
                return HandleResultUtils.ErrorResult<bool>("设置AO通道输出值报错！");
            }
        }

        #endregion

        /// <summary>
        /// 读取从属设备的配置
        /// 
        /// </summary>
        /// <param name="netId">网络ID</param>
        /// <param name="slaveIdx">从站索引号</param>
        /// <param name="index">设备对象字典中的索引</param>
        /// <param name="subIndex">设备对象字典中索引的subIndex</param>
        /// <param name="isComptAccess">1: 软复位,2：完全访问，3：内部访问,无需复位,
        ///                                   comptaccess = 1:当从站处于INIT状态下时，才会发送SDO，参数才会传至从站，
        ///                                   	            此时需要将从站reset才能让修改的参数生效，软复位不起效。
        ///                                   comptaccess = 2:当从站处于OP(Operation)状态下时，才会发送SDO，参数才会传至从站，并将立即生效。
        ///                                   comptaccess = 3:发送SDO仅通过主站内部生效，只对主站生效。</param>
        /// <param name="dataSize">字节个数</param>
        /// <param name="pData">配置信息参数地址</param>
        public static HandleResult GetSlaveConfig(int netId, int slaveIdx,int index,int subIndex ,int isComptAccess, int dataSize,ref int pData)
        {
            int errorType = 0;
            try
            {
                // Fills the caller's pData through the ref argument for the object at index and
                // subIndex; the HandleResult carries only success and message, so the value must
                // be taken from pData after checking IsSuccess.
                SafeNativeMethods.ecSlv_ReadCoeSdo_A(netId, slaveIdx, index, subIndex, isComptAccess, dataSize, ref pData, ref errorType);
                return HandleResultUtils.BuildHandleResult(errorType);
            }
            catch (Exception e)
            {
                // The generic ErrorResult<int> is returned as the base HandleResult, so callers
                // see only IsSuccess and Message.
                return HandleResultUtils.ErrorResult<int>("获取从属设备的配置信息报错！");
            }
        }


        /// <summary>
        /// 配置从属设备,存储参数至从站的EEPROM
        /// 
        /// </summary>
        /// <param name="netId">网络ID</param>
        /// <param name="slaveIdx">从站索引号</param>
        /// <param name="index">设备对象字典中的索引</param>
        /// <param name="subIndex">设备对象字典中索引的subIndex</param>
        /// <param name="isComptAccess">1: 软复位,2：完全访问，3：内部访问,无需复位,
        ///                                   comptaccess = 1:当从站处于INIT状态下时，才会发送SDO，参数才会传至从站，
        ///                                   	            此时需要将从站reset才能让修改的参数生效，软复位不起效。
        ///                                   comptaccess = 2:当从站处于OP(Operation)状态下时，才会发送SDO，参数才会传至从站，并将立即生效。
        ///                                   comptaccess = 3:发送SDO仅通过主站内部生效，只对主站生效。</param>
        /// <param name="dataSize">字节个数</param>
        /// <param name="pData">待设置配置信息参数地址</param>
        public static HandleResult WriteSlaveConfig(int netId, int slaveIdx, int index, int subIndex,int  isComptAccess, int dataSize, ref int pData)
        {
            int errorType = 0;
            try
            {
                // Sends the value held in pData to the object at index and subIndex, with
                // isComptAccess choosing when it is sent and takes effect as listed above; only
                // errorType is turned into the result.
                SafeNativeMethods.ecSlv_WriteCoeSdo_A(netId, slaveIdx, index, subIndex, isComptAccess, dataSize, ref pData, ref errorType);
                return HandleResultUtils.BuildHandleResult(errorType);
            }
            catch (Exception e)
            {
                // Uses the non-generic ErrorResult, so this failure carries no Data field at all.
                return HandleResultUtils.ErrorResult("保存从属设备的配置信息报错！");
            }
        }


    }
}
