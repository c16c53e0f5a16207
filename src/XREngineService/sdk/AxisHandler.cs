/*
 * Wraps the native EtherCAT motion calls for one axis, plus a few multi-axis ones, into
 * HandleResult values, so callers never get native exceptions. Each method follows the same
 * pattern: a local errCode starts at 0 and is passed by reference to a single native call that
 * fills it in. Then the read value or return code is handed to HandleResultUtils together with
 * errCode. Queries use the two-argument BuildHandleResult with the value read. Commands pass the
 * native return code, errCode and a fixed message. Any exception inside the try becomes an
 * ErrorResult, and the class keeps no state between calls.
 */
using BradeTra.result;
using ElvaVia.EtherCAT;
using System;
using XREngineService.utils;

namespace XREngineService.sdk
{
    /// <summary>
    /// Static and stateless: every call goes straight to the native library with the given netId
    /// and axisId. Any order between calls, such as configuring homing with SetHomeMode and
    /// SetSpped before StartHomeMove, is up to the caller.
    /// </summary>
    public static class AxisHandler
    {
        /// <summary>
        /// 获取轴伺服状态
        /// </summary>
        /// <param name="netId"></param>
        /// <param name="axisId"></param>
        /// <returns></returns>
        public static HandleResult<bool> GetServOnState(int netId, int axisId)
        {
            // The native call overwrites this through ref. Its value after the call is handed to
            // BuildHandleResult along with the returned bool.
            int errCode = 0;
            try
            {
                bool isSuccess = SafeNativeMethods.ecmSxCtl_GetSvon(netId, axisId, ref errCode);
                return HandleResultUtils.BuildHandleResult(errCode, isSuccess);
            }
            catch (Exception exception)
            {
                // Only a fixed message is returned here; unlike the command methods, no stack
                // trace is appended.
                return HandleResultUtils.ErrorResult<bool>("获取轴伺服状态报错！");
            }
        }

        /// <summary>
        /// 获取指定Slave（轴）的物理地址
        /// </summary>
        /// <param name="netId"></param>
        /// <param name="axisId"></param>
        /// <returns></returns>
        public static HandleResult<int> GetAxisPhysAddr(int netId, int axisId)
        {
            int errCode = 0;
            try
            {
                // Maps the logical axis number to the slave's ID. GetAlState uses the related
                // ecmGn_AxisToSlaveIndex instead, because it needs the index it passes to
                // ecSlv_GetAlState_A.
                var addr = SafeNativeMethods.ecmGn_AxisToSlaveID(netId, axisId, ref errCode);

                return HandleResultUtils.BuildHandleResult(errCode, addr);

            }
            catch (Exception exception)
            {
                return HandleResultUtils.ErrorResult<int>("获取指定Slave（轴）的物理地址报错！");
            }
        }

        /// <summary>
        /// 设置轴返回原点方向开始
        /// </summary>
        /// <param name="netId"></param>
        /// <param name="axisId"></param>
        /// <param name="direction"></param>
        /// <returns></returns>
        public static HandleResult StartHomeMove(int netId, byte axisId, int direction)
        {
            // The message is kept in a const so that the same text goes both to the builder on a
            // failed call and to the catch on an exception.
            int errCode = 0;
            const string errorMsg = "设置轴返回原点操作报错！";
            try
            {
                // direction is passed through without any range check here, so an invalid value
                // surfaces only through the native return code and errCode.
                int result = SafeNativeMethods.ecmHomeMot_MoveStart(netId, axisId, direction, ref errCode);

                return HandleResultUtils.BuildHandleResult(result, errCode, errorMsg);
            }
            catch (Exception exception)
            {
               // The command methods append the exception's StackTrace, not its Message, so the
               // returned error text carries the call path of the failure.
               return  HandleResultUtils.ErrorResult(errorMsg + "error:" + exception.StackTrace);
            }
        }

        /// <summary>
        /// 获取指定轴标志位
        /// </summary>
        /// <param name="netId"></param>
        /// <param name="axisId"></param>
        /// <returns></returns>
        public static HandleResult<SafeNativeMethods.TEcmSxSt_Flags> GetAxisFlags(int netId, int axisId)
        {
            int errCode = 0;
            // Only the word field of the struct is set, from the raw value returned by the native
            // call; reading individual flags out of it is left to that type.
            SafeNativeMethods.TEcmSxSt_Flags flags = new SafeNativeMethods.TEcmSxSt_Flags();
            try
            {
                flags.word = SafeNativeMethods.ecmSxSt_GetFlags(netId, axisId, ref errCode);

                return HandleResultUtils.BuildHandleResult(errCode, flags);
            }
            catch (Exception exception)
            {
                return HandleResultUtils.ErrorResult<SafeNativeMethods.TEcmSxSt_Flags>("获取指定Slave（轴）报错！");
            }
        }

        /// <summary>
        /// 获取轴的命令位置
        /// </summary>
        /// <param name="netId"></param>
        /// <param name="axisId"></param>
        /// <returns></returns>
        public static HandleResult<double> GetCommandPostiton(int netId, int axisId)
        {
            int errCode = 0;
            try
            {
                // Source 0 selects the command position; GetCurrentPostiton makes the same call
                // with 1 for the feedback position.
                double result = SafeNativeMethods.ecmSxSt_GetPosition(netId, axisId, 0, ref errCode);

                return HandleResultUtils.BuildHandleResult(errCode, result);
            }
            catch (Exception exception)
            {
                return HandleResultUtils.ErrorResult<double>("获取轴的命令位置报错！");
            }
        }

        /// <summary>
        /// 获取当前轴的命令速度
        /// </summary>
        /// <param name="netId"></param>
        /// <param name="axisId"></param>
        /// <returns></returns>
        public static HandleResult<double> GetCommandSpeed(int netId, int axisId)
        {
            int errCode = 0;
            try
            {
                // Source 0 reads the command speed. It differs from GetCurrentSpeed only in this
                // argument.
                double result = SafeNativeMethods.ecmSxSt_GetCurSpeed(netId, axisId, 0, ref errCode);

                return HandleResultUtils.BuildHandleResult(errCode, result);
            }
            catch (Exception exception)
            {
                return HandleResultUtils.ErrorResult<double>("获取当前轴的命令速度报错！");
            }
        }

        /// <summary>
        /// 获取当前轴的反馈位置
        /// </summary>
        /// <param name="netId"></param>
        /// <param name="axisId"></param>
        /// <returns></returns>
        public static HandleResult<double> GetCurrentPostiton(int netId, int axisId)
        {
            int errCode = 0;
            try
            {
                // Source 1 selects the feedback position, in contrast to the 0 used by
                // GetCommandPostiton.
                double result = SafeNativeMethods.ecmSxSt_GetPosition(netId, axisId, 1, ref errCode);

                return HandleResultUtils.BuildHandleResult(errCode, result);
            }
            catch (Exception exception)
            {
                return HandleResultUtils.ErrorResult<double>("获取轴的命令位置报错！");
            }
        }

        /// <summary>
        /// 获取当前轴的动作状态
        /// </summary>
        /// <param name="netId"></param>
        /// <param name="axisId"></param>
        /// <returns></returns>
        public static HandleResult<SafeNativeMethods.EEcmMotStateId> GetMotState(int netId, int axisId)
        {
            int errCode = 0;
            try
            {
                int state = SafeNativeMethods.ecmSxSt_GetMotState(netId, axisId, ref errCode);
                // The int is cast straight to EEcmMotStateId, and C# enum casts do not check
                // range. A code the enum does not define therefore arrives as a bare numeric enum
                // value instead of failing.
                return HandleResultUtils.BuildHandleResult(errCode, (SafeNativeMethods.EEcmMotStateId)state);
            }
            catch (Exception exception)
            {
                return HandleResultUtils.ErrorResult<SafeNativeMethods.EEcmMotStateId>("获取轴的命令位置报错！");
            }
        }

        /// <summary>
        /// 获取当前轴的反馈速度
        /// </summary>
        /// <param name="netId"></param>
        /// <param name="axisId"></param>
        /// <returns></returns>
        public static HandleResult<double> GetCurrentSpeed(int netId, int axisId)
        {
            int errCode = 0;
            try
            {
                // Source 1 reads the feedback speed, as GetCurrentPostiton reads the feedback
                // position.
                double result = SafeNativeMethods.ecmSxSt_GetCurSpeed(netId, axisId, 1, ref errCode);

                return HandleResultUtils.BuildHandleResult(errCode, result);
            }
            catch (Exception exception)
            {
                return HandleResultUtils.ErrorResult<double>("检查当前轴的指令速度报错！");
            }
        }

        /// <summary>
        /// 查看轴扭的值。判断电机发出的扭矩是否过大
        /// </summary>
        /// <param name="netId"></param>
        /// <param name="axisId"></param>
        /// <returns></returns>
        public static HandleResult<double> GetCurrentTorque(int netId, int axisId)
        {
            int errCode = 0;
            try
            {
                // The torque is returned as read, with no threshold check here; judging whether it
                // is too large is left to the caller.
                double result = SafeNativeMethods.ecmSxSt_GetCurTorque(netId, axisId, ref errCode);
                return HandleResultUtils.BuildHandleResult(errCode, result);
            }
            catch (Exception exception)
            {
                return HandleResultUtils.ErrorResult<double>("查看轴扭报错！");
            }
        }

        /// <summary>
        /// 获取驱动器数字输入状态
        /// </summary>
        /// <param name="netId"></param>
        /// <param name="axisId"></param>
        /// <returns></returns>
        public static HandleResult<SafeNativeMethods.TEcmSxSt_DI> GetDI(int netId, int axisId)
        {
            int errCode = 0;
            SafeNativeMethods.TEcmSxSt_DI di = new SafeNativeMethods.TEcmSxSt_DI();
            try
            {
                // As in GetAxisFlags, the raw input word is stored in the struct's word field and
                // the struct is returned unchanged.
                di.word = SafeNativeMethods.ecmSxSt_GetDI(netId, axisId, ref errCode);
                return HandleResultUtils.BuildHandleResult(errCode, di);
            }
            catch (Exception exception)
            {
                return HandleResultUtils.ErrorResult<SafeNativeMethods.TEcmSxSt_DI>("获取驱动器数字输入状态报错！");
            }
        }

        /// <summary>
        /// 设置轴伺服状态
        /// </summary>
        /// <param name="netId"></param>
        /// <param name="axisId"></param>
        /// <param name="setOn"></param>
        /// <returns></returns>
        public static HandleResult SetOnOff(int netId, byte axisId, bool setOn)
        {
            int errCode = 0;
            const string errorMsg = "设置轴伺服状态报错！";
            try
            {
                // The bool is mapped to 1 for servo on and 0 for servo off before the native call.
                int result = SafeNativeMethods.ecmSxCtl_SetSvon(netId, axisId, setOn ? 1 : 0, ref errCode);

                return HandleResultUtils.BuildHandleResult(result, errCode, errorMsg);
            }
            catch (Exception exception)
            {
                return HandleResultUtils.ErrorResult(errorMsg + "error:" + exception.StackTrace);
            }
        }

        /// <summary>
        /// 设置轴Home模式
        /// </summary>
        /// <param name="netId"></param>
        /// <param name="axisId"></param>
        /// <param name="homeMode"></param>
        /// <returns></returns>
        public static HandleResult SetHomeMode(int netId, int axisId, int homeMode)
        {
            int errCode = 0;
            const string errorMsg = "设置轴Home模式报错！";
            try
            {
                // homeMode is forwarded unchecked; this code attaches no meaning to the mode
                // number.
                int result = SafeNativeMethods.ecmHomeCfg_SetMode(netId, axisId, homeMode, ref errCode);

                return HandleResultUtils.BuildHandleResult(result, errCode, errorMsg);
            }
            catch (Exception exception)
            {
                return HandleResultUtils.ErrorResult(errorMsg + "error:" + exception.StackTrace);
            }
        }

        /// <summary>
        /// 设置Home速度
        /// </summary>
        /// <param name="netId"></param>
        /// <param name="axisId"></param>
        /// <param name="speedMode"></param>
        /// <param name="workSpeed"></param>
        /// <param name="accel"></param>
        /// <param name="decel"></param>
        /// <param name="specVel"></param>
        /// <returns></returns>
        public static HandleResult SetSpped(int netId, int axisId, int speedMode, double workSpeed, double accel,
            double decel, double specVel)
        {
            int errCode = 0;
            const string errorMsg = "设置轴Home运行速度报错！";
            try
            {
                // The five speed arguments are forwarded in the same order and without unit
                // conversion, one to one onto the native parameters.
                int result = SafeNativeMethods.ecmHomeCfg_SetSpeedPatt(netId, axisId, speedMode, workSpeed, accel,
                    decel, specVel, ref errCode);

                return HandleResultUtils.BuildHandleResult(result, errCode, errorMsg);
            }
            catch (Exception exception)
            {
                return HandleResultUtils.ErrorResult(errorMsg + "error:" + exception.StackTrace);
            }
        }

        /// <summary>
        /// 控制轴相对位置移动
        /// </summary>
        /// <param name="netId"></param>
        /// <param name="axisId"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        public static HandleResult MoveDistance(int netId, byte axisId, int distance)
        {
            int errCode = 0;
            const string errorMsg = "控制轴相对位置移动报错！";
            try
            {
                // distance is relative to the current position, while MoveTo takes an absolute
                // target as a double.
                int result = SafeNativeMethods.ecmSxMot_MoveStart(netId, axisId, distance, ref errCode);

                return HandleResultUtils.BuildHandleResult(result, errCode, errorMsg);
            }
            catch (Exception exception)
            {
                return HandleResultUtils.ErrorResult(errorMsg + "error:" + exception.StackTrace);
            }
        }

        /// <summary>
        /// 控制轴移动到具体位置
        /// </summary>
        /// <param name="netId"></param>
        /// <param name="axisId"></param>
        /// <param name="postiton"></param>
        /// <returns></returns>
        public static HandleResult MoveTo(int netId, byte axisId, double postiton)
        {
            int errCode = 0;
            const string errorMsg = "控制轴移动到具体位置报错！";
            try
            {
                int result = SafeNativeMethods.ecmSxMot_MoveToStart(netId, axisId, postiton, ref errCode);

                return HandleResultUtils.BuildHandleResult(result, errCode, errorMsg);
            }
            catch (Exception exception)
            {
                return HandleResultUtils.ErrorResult(errorMsg + "error:" + exception.StackTrace);
            }
        }

        /// <summary>
        /// 获取从服务器（轴）的AIState
        /// </summary>
        /// <param name="netId"></param>
        /// <param name="axisId"></param>
        /// <returns></returns>
        public static HandleResult<SafeNativeMethods.EEcAlState> GetAlState(int netId, int axisId)
        {
            int errCode = 0;
            const string errorMsg = "获取从服务器（轴）的AIState报错！";
            try
            {
                // The AL state is read per slave, so the axis number is first converted to a slave
                // index.
                int slaveIndex = SafeNativeMethods.ecmGn_AxisToSlaveIndex(netId, axisId, ref errCode);

                // EEcAlState.ERROR is only a filler value, so that errCode from the first call can
                // go through BuildHandleResult. If that result is not a success, it is returned at
                // once and the state is never read.
                var result = HandleResultUtils.BuildHandleResult(errCode, SafeNativeMethods.EEcAlState.ERROR);
                if (!result.IsSuccess)
                {
                    return result;
                }

                // The same errCode variable is passed again, so the final result is built from
                // errCode as this second call leaves it.
                SafeNativeMethods.EEcAlState alState = SafeNativeMethods.ecSlv_GetAlState_A(netId, slaveIndex, ref errCode);

                return HandleResultUtils.BuildHandleResult(errCode, alState);
            }
            catch (Exception exception)
            {
                return HandleResultUtils.ErrorResult<SafeNativeMethods.EEcAlState>(errorMsg);
            }
        }

        /// <summary>
        /// 控制某轴连续运动
        /// </summary>
        /// <param name="netId"></param>
        /// <param name="axisId"></param>
        /// <param name="dir"></param>
        /// <returns></returns>
        public static HandleResult VMove(int netId, byte axisId, bool dir)
        {
            int errCode = 0;
            const string errorMsg = "控制某轴连续运动报错！";
            try
            {
                // dir true becomes 1 and false becomes 0; this code attaches no direction to
                // either value.
                int result = SafeNativeMethods.ecmSxMot_VMoveStart(netId, axisId, dir ? 1 : 0, ref errCode);

                return HandleResultUtils.BuildHandleResult(result, errCode, errorMsg);
            }
            catch (Exception exception)
            {
                return HandleResultUtils.ErrorResult(errorMsg + "error:" + exception.StackTrace);
            }
        }

        /// <summary>
        /// 重置报警
        /// </summary>
        /// <param name="netId"></param>
        /// <param name="axisId"></param>
        /// <returns></returns>
        public static HandleResult ResetAlarm(int netId, byte axisId)
        {
            int errCode = 0;
            const string errorMsg = "重置报警报错！";
            try
            {
                // The alarm reset is reported like any other command: return code, errCode and the
                // fixed message go to the builder.
                int result = SafeNativeMethods.ecmSxCtl_ResetAlm(netId, axisId, ref errCode);

                return HandleResultUtils.BuildHandleResult(result, errCode, errorMsg);
            }
            catch (Exception exception)
            {
                return HandleResultUtils.ErrorResult(errorMsg + "error:" + exception.StackTrace);
            }
        }

        /// <summary>
        /// 控制某轴停止
        /// </summary>
        /// <param name="netId"></param>
        /// <param name="axisId"></param>
        /// <returns></returns>
        public static HandleResult Stop(int netId, byte axisId)
        {
            int errCode = 0;
            const string errorMsg = "控制某轴停止报错！";
            try
            {
                // isDecStop 1 gives a normal, decelerating stop; isWaitCompt 0 does not wait for
                // the axis to come to rest.
                int result = SafeNativeMethods.ecmSxMot_Stop(netId, axisId, 1, 0, ref errCode);

                return HandleResultUtils.BuildHandleResult(result, errCode, errorMsg);
            }
            catch (Exception exception)
            {
                return HandleResultUtils.ErrorResult(errorMsg + "error:" + exception.StackTrace);
            }
        }

        /// <summary>
        /// 控制某轴急停
        /// </summary>
        /// <param name="netId"></param>
        /// <param name="axisId"></param>
        /// <returns></returns>
        public static HandleResult EmgStop(int netId, byte axisId)
        {
            int errCode = 0;
            const string errorMsg = "控制某轴急停报错！";
            try
            {
                // This is the same call as Stop, but with isDecStop 0 instead of 1: the axis stops
                // at once, without deceleration.
                int result = SafeNativeMethods.ecmSxMot_Stop(netId, axisId, 0, 0, ref errCode);

                return HandleResultUtils.BuildHandleResult(result, errCode, errorMsg);
            }
            catch (Exception exception)
            {
                return HandleResultUtils.ErrorResult(errorMsg + "error:" + exception.StackTrace);
            }
        }

        /// <summary>
        /// 使多个轴同时移动到设定的位置
        /// </summary>
        /// <param name="netId"></param>
        /// <param name="axisList"></param>
        /// <param name="posList"></param>
        /// <returns></returns>
        public static HandleResult StartMultiAxisMoving(int netId, int[] axisList, double[] posList)
        {
            int errCode = 0;
            const string errorMsg = "使多个轴同时移动到设定的位置报错！";
            try
            {
                // axisList.Length is the count sent to the native call. posList must hold at least
                // that many positions, in matching order, since its length is not checked here. A
                // null axisList throws on Length, and the catch turns that into an error result.
                int cnt = axisList.Length;
                int result = SafeNativeMethods.ecmMxMot_MoveToStart(netId, cnt, axisList, posList, ref errCode);

                return HandleResultUtils.BuildHandleResult(result, errCode, errorMsg);
            }
            catch (Exception exception)
            {
                return HandleResultUtils.ErrorResult(errorMsg + "error:" + exception.StackTrace);
            }
        }

        /// <summary>
        /// 使多个轴同时停止
        /// </summary>
        /// <param name="netId"></param>
        /// <param name="axisList"></param>
        /// <returns></returns>
        public static HandleResult StopMultiAxisMoving(int netId, int[] axisList)
        {
            // option and mode are fixed locals. Unlike the single-axis pair Stop and EmgStop, this
            // method always requests the decelerating stop and offers no immediate-stop variant.
            int errCode = 0;
            const string errorMsg = "使多个轴同时移动到设定的位置报错！";
            int option = 1; //选项 1:Delta 2:Sram
            int mode = 0; //只有选项为delta的时候有效,0:自动减速模式1:急停模式

            try
            {
                int cnt = axisList.Length;
                int result = SafeNativeMethods.ecmMxMot_Stop(netId, cnt, axisList, option, mode, ref errCode);

                return HandleResultUtils.BuildHandleResult(result, errCode, errorMsg);
            }
            catch (Exception exception)
            {
                return HandleResultUtils.ErrorResult(errorMsg + "error:" + exception.StackTrace);
            }
        }

        /// <summary>
        /// 获取Axis返回原点状态
        /// </summary>
        /// <param name="netId"></param>
        /// <param name="axisId"></param>
        /// <returns></returns>
        public static HandleResult<bool> GetHomingStatus(int netId, int axisId)
        {
            int errCode = 0;
            try
            {
                // The bool is whether homing is still running, so true means busy, not finished.
                bool result = SafeNativeMethods.ecmHomeSt_IsBusy(netId, axisId, ref errCode);

                return HandleResultUtils.BuildHandleResult(errCode, result);
            }
            catch (Exception exception)
            {
                return HandleResultUtils.ErrorResult<bool>("获取Axis返回原点状态报错！");
            }
        }

        /// <summary>
        /// 获取Axis返回原点时的多个状态
        /// </summary>
        /// <param name="netId"></param>
        /// <param name="axisId"></param>
        /// <returns></returns>
        public static HandleResult<SafeNativeMethods.TEcmHomeSt_Flags> GetHomingMultiStatus(int netId, int axisId)
        {
            int errCode = 0;
            try
            {
                // Unlike GetAxisFlags, the struct is created inside the try, but only its word
                // field is set from the native return, the same as there.
                SafeNativeMethods.TEcmHomeSt_Flags flags = new SafeNativeMethods.TEcmHomeSt_Flags();
                flags.word = SafeNativeMethods.ecmHomeSt_GetFlags(netId, axisId, ref errCode);
                return HandleResultUtils.BuildHandleResult(errCode, flags);
            }
            catch (Exception exception)
            {
                return HandleResultUtils.ErrorResult<SafeNativeMethods.TEcmHomeSt_Flags>("获取Axis返回原点时的多个状态报错！");
            }
        }
    }
}
