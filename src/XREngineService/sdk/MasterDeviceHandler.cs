/*
 * Opens and closes the EtherCAT master and lists the axis IDs on a network. Each native call is
 * wrapped in a HandleResult the same way as in AxisHandler. Each method passes its own errCode by
 * reference, and any exception becomes an error result with a fixed message.
 */
using System;
using System.Collections.Generic;
using BradeTra.result;
using ElvaVia.EtherCAT;
using XREngineService.utils;

namespace XREngineService.sdk
{
    public static  class MasterDeviceHandler
    {
        /// <summary>
        /// 打开主站
        /// </summary>
        /// <returns></returns>
        public static HandleResult<bool> LoadDevice()
        {
            int errCode = 0;
            try
            {
                var isSuccess = SafeNativeMethods.ecGn_LoadDevice(ref errCode);

                return HandleResultUtils.BuildHandleResult(errCode, isSuccess);
            }
            catch (Exception exception)
            {
                return HandleResultUtils.ErrorResult<bool>("加载系统硬件设备失败！");
            }
        }

        /// <summary>
        /// 关闭主站
        /// </summary>
        /// <returns></returns>
        public static HandleResult<bool> UnLoadDevice()
        {
            int errCode = 0;
            try
            {
                var isSuccess = SafeNativeMethods.ecGn_UnloadDevices(ref errCode);

                return HandleResultUtils.BuildHandleResult(errCode, isSuccess);
            }
            catch (Exception exception)
            {
                return HandleResultUtils.ErrorResult<bool>("卸载系统硬件设备失败！");
            }
        }

        /// <summary>
        /// 获取Axis轴列表轴Id列表
        /// </summary>
        /// <param name="netId"></param>
        /// <returns></returns>
        public static HandleResult<List<byte>> GetNetAxisList(int netId)
        {
            // The buffer holds at most 32 axis IDs, and its length is passed as the capacity. If
            // the call reported a count above 32, reading axisIdList[i] would throw, and the catch
            // would return an error.
            byte[] axisIdList = new byte[32];
            int errCode = 0;
            try
            {
                List<byte> axisList = new List<byte>(); 
                int cnt=SafeNativeMethods.ecmGn_GetAxisList(netId, axisIdList, (byte)axisIdList.Length, ref errCode);
                // A count of 0 or below adds nothing, so the result then carries an empty list
                // rather than null, with errCode still passed along.
                if (cnt > 0)
                {
                    for (int i = 0; i < cnt; i++)
                    {
                        axisList.Add(axisIdList[i]);
                    }
                }

                return HandleResultUtils.BuildHandleResult(errCode, axisList);
            }
            catch (Exception exception)
            {
                return HandleResultUtils.ErrorResult<List<byte>>("获取Axis轴Id失败！");
            }
        }
    }
}
