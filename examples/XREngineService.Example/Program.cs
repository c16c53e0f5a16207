/*
 * Runs the SDK handlers once against network 0 in a fixed order and prints one line per step. The
 * device is loaded first and unloaded last. Axis 0 is switched on before it is moved. The DO slave
 * address found for channel 3 is reused for both the DO write and the DI read. Every handler
 * returns a HandleResult, and the two Show overloads turn it into either "step: ok value" or
 * "step: failed, message".
 */
using System;
using System.Diagnostics;
using System.Threading;
using BradeTra.result;
using ElvaVia.EtherCAT;
using XREngineService.sdk;

namespace XREngineService.Example
{
    /// <summary>
    /// One pass through the handlers: master, axis 0, DO 3 / DI 3, AO 1 / AI 1 and an SDO object.
    /// </summary>
    public static class Program
    {
        private const int NetId = 0;

        public static void Main()
        {
            Show("Load device", MasterDeviceHandler.LoadDevice());
            var axes = MasterDeviceHandler.GetNetAxisList(NetId);
            // The axis list is joined only when the call succeeded; otherwise a null data argument
            // makes Show print just the status.
            Show("Axes", axes, axes.IsSuccess ? string.Join(", ", axes.Data) : null);

            Show("Servo on axis 0", AxisHandler.SetOnOff(NetId, 0, true));
            Show("Move axis 0 to 500", AxisHandler.MoveTo(NetId, 0, 500));
            Stopwatch watch = Stopwatch.StartNew();
            // Polls the motion state every 10 ms until axis 0 reports STOPPED, so the position
            // reads below see the finished move; the 10-second limit ends the loop even if STOPPED
            // is never read.
            while (AxisHandler.GetMotState(NetId, 0).Data != SafeNativeMethods.EEcmMotStateId.STOPPED
                   && watch.Elapsed < TimeSpan.FromSeconds(10))
            {
                Thread.Sleep(10);
            }
            Show("Command position", AxisHandler.GetCommandPostiton(NetId, 0));
            Show("Feedback position", AxisHandler.GetCurrentPostiton(NetId, 0));

            var doSlave = DIOHandler.GetDOSlaveIDByChannel(NetId, 3);
            Show("DO 3 slave", doSlave);
            // The DIO calls take the slave physical address as a ushort, hence the narrowing cast.
            ushort addr = (ushort)doSlave.Data;
            Show("Set DO 3", DIOHandler.PutOneDOStatus(NetId, addr, 3, true));
            Show("DI 3", DIOHandler.GetOneDIStatus(NetId, addr, 3));

            Show("Set AO 1 to 16383", AIOHandler.SetAOChannelValue(NetId, 1, 16383));
            Show("AI 1 (V)", AIOHandler.GetAIChannelFValue(NetId, 1u));

            int value = 8;
            // The SDO is written and then read back with the same index, subindex and sizes. The
            // value travels by ref, so the read result is printed from readBack rather than from
            // the HandleResult.
            Show("Write SDO 0x6060:0 of slave 0", AIOHandler.WriteSlaveConfig(NetId, 0, 0x6060, 0, 2, 1, ref value));
            int readBack = 0;
            Show("Read SDO 0x6060:0 of slave 0", AIOHandler.GetSlaveConfig(NetId, 0, 0x6060, 0, 2, 1, ref readBack), readBack);

            Show("Servo off axis 0", AxisHandler.SetOnOff(NetId, 0, false));
            // The servo was switched off just above, so this step is there to print a failed
            // command and its message.
            Show("Move axis 0 with the servo off", AxisHandler.MoveDistance(NetId, 0, 100));
            Show("Unload device", MasterDeviceHandler.UnLoadDevice());
        }

        /// <summary>
        /// Generic results pass their own Data as the printed value, so boxed values such as false
        /// or 0 still print, while a null reference prints nothing.
        /// </summary>
        private static void Show<T>(string step, HandleResult<T> result)
        {
            Show(step, result, result.Data);
        }

        private static void Show(string step, HandleResult result, object data = null)
        {
            // The data is appended only on success and only when it is not null; a failed step
            // shows the handler's message instead.
            Console.WriteLine(step + ": " + (result.IsSuccess ? "ok" : "failed, " + result.Message)
                              + (result.IsSuccess && data != null ? " " + data : ""));
        }
    }
}
