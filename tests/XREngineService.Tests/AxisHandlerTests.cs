/*
 * Exercises the axis handlers on the device that DeviceTest loads for each test. The expected
 * values pin down the device's behaviour: axis 1 maps to slave 1002 in OP, forward travel ends at
 * 10000 with the limit alarm raised, and homing from -300 reaches 0 while homing from 500 ends in
 * the home error. Moves are started and then awaited through WaitStopped, so position checks run
 * only after GetMotState reports STOPPED. The bit constants mirror the flag words read through the
 * handlers.
 */
using ElvaVia.EtherCAT;
using Xunit;
using XREngineService.sdk;
using MotState = ElvaVia.EtherCAT.SafeNativeMethods.EEcmMotStateId;

namespace XREngineService.Tests
{
    public class AxisHandlerTests : DeviceTest
    {
        /// <summary>
        /// Masks for the axis flags word: ServoOn | Alarm is 3 and ServoOn | Moving is 5.
        /// </summary>
        private const int ServoOn = 1, Alarm = 2, Moving = 4;
        /// <summary>
        /// Masks for the axis DI word; bit 0, the negative limit, is not checked here.
        /// </summary>
        private const int PositiveLimit = 2, Origin = 4;
        /// <summary>
        /// Masks for the homing flags word; the busy bit is read through GetHomingStatus instead.
        /// </summary>
        private const int HomeDone = 2, HomeError = 4;

        /// <summary>
        /// These helpers read Data and ignore IsSuccess, so the tests that use them check values
        /// only.
        /// </summary>
        private static MotState State(int axisId)
        {
            return AxisHandler.GetMotState(NetId, axisId).Data;
        }

        private static double Position(int axisId)
        {
            return AxisHandler.GetCurrentPostiton(NetId, axisId).Data;
        }

        /// <summary>
        /// Goes through DeviceTest.WaitUntil, so a move that never stops fails the test after 10
        /// seconds.
        /// </summary>
        private static void WaitStopped(int axisId)
        {
            WaitUntil(() => State(axisId) == MotState.STOPPED);
        }

        [Fact]
        public void MapsAnAxisToItsSlaveAndReadsItsAlState()
        {
            // Axis 1 maps to physical address 1002; GetAlState resolves the axis to its slave
            // before reading the AL state.
            Assert.Equal(1002, AxisHandler.GetAxisPhysAddr(NetId, 1).Data);
            var state = AxisHandler.GetAlState(NetId, 1);
            Assert.True(state.IsSuccess);
            Assert.Equal(SafeNativeMethods.EEcAlState.OP, state.Data);
        }

        [Fact]
        public void GetAlStateStopsWhenTheAxisMappingFails()
        {
            // Axis 7 has no mapping, so GetAlState fails at the mapping step and returns ERROR
            // with that step's native text.
            var state = AxisHandler.GetAlState(NetId, 7);
            Assert.False(state.IsSuccess);
            Assert.Equal(SafeNativeMethods.EEcAlState.ERROR, state.Data);
            Assert.Equal("invalid parameter", state.Message);
        }

        [Fact]
        public void SwitchesTheServoOnAndOff()
        {
            Assert.True(AxisHandler.SetOnOff(NetId, 0, true).IsSuccess);
            Assert.True(AxisHandler.GetServOnState(NetId, 0).Data);
            Assert.True(AxisHandler.SetOnOff(NetId, 0, false).IsSuccess);
            var servo = AxisHandler.GetServOnState(NetId, 0);
            Assert.True(servo.IsSuccess);
            Assert.False(servo.Data);
        }

        [Fact]
        public void MovesToAPositionAndByADistance()
        {
            AxisHandler.SetOnOff(NetId, 0, true);
            // MoveTo is absolute and MoveDistance relative: 500 followed by -200 ends at 300.
            Assert.True(AxisHandler.MoveTo(NetId, 0, 500).IsSuccess);
            WaitStopped(0);
            Assert.Equal(500, Position(0));
            Assert.True(AxisHandler.MoveDistance(NetId, 0, -200).IsSuccess);
            WaitStopped(0);
            Assert.Equal(300, AxisHandler.GetCommandPostiton(NetId, 0).Data);
        }

        [Fact]
        public void MovesContinuouslyAndStops()
        {
            AxisHandler.SetOnOff(NetId, 0, true);
            // Forward VMove puts the axis in CONTINUOUS; Stop and EmgStop each leave it STOPPED by
            // the very next read.
            Assert.True(AxisHandler.VMove(NetId, 0, true).IsSuccess);
            Assert.Equal(MotState.CONTINUOUS, State(0));
            Assert.True(AxisHandler.Stop(NetId, 0).IsSuccess);
            Assert.Equal(MotState.STOPPED, State(0));

            Assert.True(AxisHandler.VMove(NetId, 0, false).IsSuccess);
            // A reverse VMove shows up as a negative command speed.
            Assert.True(AxisHandler.GetCommandSpeed(NetId, 0).Data < 0);
            Assert.True(AxisHandler.EmgStop(NetId, 0).IsSuccess);
            Assert.Equal(MotState.STOPPED, State(0));
        }

        [Fact]
        public void MovesAndStopsSeveralAxesTogether()
        {
            AxisHandler.SetOnOff(NetId, 0, true);
            AxisHandler.SetOnOff(NetId, 1, true);
            int[] both = { 0, 1 };
            Assert.True(AxisHandler.StartMultiAxisMoving(NetId, both, new double[] { 400, -300 }).IsSuccess);
            WaitStopped(0);
            WaitStopped(1);
            Assert.Equal(400, Position(0));
            Assert.Equal(-300, Position(1));

            // Targets of ±9000 are far enough away that the stop lands mid-move, so each position
            // only falls between its start and its target.
            Assert.True(AxisHandler.StartMultiAxisMoving(NetId, both, new double[] { 9000, -9000 }).IsSuccess);
            Assert.True(AxisHandler.StopMultiAxisMoving(NetId, both).IsSuccess);
            Assert.Equal(MotState.STOPPED, State(0));
            Assert.Equal(MotState.STOPPED, State(1));
            Assert.InRange(Position(0), 400, 8999);
            Assert.InRange(Position(1), -8999, -300);
        }

        [Fact]
        public void ReadsAnAxisAtRestAndInMotion()
        {
            AxisHandler.SetOnOff(NetId, 1, true);
            // At rest after loading, the DI word of axis 1 holds only the origin bit.
            Assert.Equal(Origin, AxisHandler.GetDI(NetId, 1).Data.word);
            AxisHandler.MoveTo(NetId, 1, 500);
            WaitStopped(1);
            // Once the move to 500 has stopped, torque is 0 and only the servo-on flag remains.
            Assert.Equal(0, AxisHandler.GetCurrentTorque(NetId, 1).Data);
            Assert.Equal(ServoOn, AxisHandler.GetAxisFlags(NetId, 1).Data.word);

            // Homing at 1 unit/s keeps the axis moving for the reads below.
            AxisHandler.SetSpped(NetId, 1, 0, 1, 0, 0, 0);
            // Direction 0 homes negatively at the work speed of 1 set above, so both speeds read
            // -1 while the axis travels from 500 back towards 0.
            AxisHandler.StartHomeMove(NetId, 1, 0);
            Assert.Equal(MotState.HOMING, State(1));
            Assert.Equal(-1, AxisHandler.GetCommandSpeed(NetId, 1).Data);
            Assert.Equal(-1, AxisHandler.GetCurrentSpeed(NetId, 1).Data);
            Assert.True(AxisHandler.GetCurrentTorque(NetId, 1).Data > 0);
            Assert.Equal(ServoOn | Moving, AxisHandler.GetAxisFlags(NetId, 1).Data.word);
            Assert.Equal(0, AxisHandler.GetDI(NetId, 1).Data.word);
            Assert.InRange(AxisHandler.GetCommandPostiton(NetId, 1).Data, 0, 500);
            Assert.InRange(Position(1), 0, 500);
        }

        [Fact]
        public void TheTravelEndRaisesTheLimitAlarmUntilItIsReset()
        {
            AxisHandler.SetOnOff(NetId, 0, true);
            // Running forward stops the axis by itself at 10000, with the alarm flag and the
            // positive limit set.
            AxisHandler.VMove(NetId, 0, true);
            WaitStopped(0);
            Assert.Equal(10000, Position(0));
            Assert.Equal(ServoOn | Alarm, AxisHandler.GetAxisFlags(NetId, 0).Data.word);
            Assert.Equal(PositiveLimit, AxisHandler.GetDI(NetId, 0).Data.word);
            // While the alarm is set, even a move back off the limit is refused; after ResetAlarm
            // the same -100 move is taken.
            Assert.False(AxisHandler.MoveDistance(NetId, 0, -100).IsSuccess);

            Assert.True(AxisHandler.ResetAlarm(NetId, 0).IsSuccess);
            Assert.Equal(ServoOn, AxisHandler.GetAxisFlags(NetId, 0).Data.word);
            Assert.True(AxisHandler.MoveDistance(NetId, 0, -100).IsSuccess);
        }

        [Fact]
        public void HomesToTheOrigin()
        {
            AxisHandler.SetOnOff(NetId, 0, true);
            AxisHandler.MoveTo(NetId, 0, -300);
            WaitStopped(0);
            Assert.True(AxisHandler.SetHomeMode(NetId, 0, 1).IsSuccess);
            // Work speed 300, acceleration and deceleration 1000, and 10 for the last speed
            // argument; with home mode 1 and direction 1, the axis gets from -300 to 0.
            Assert.True(AxisHandler.SetSpped(NetId, 0, 0, 300, 1000, 1000, 10).IsSuccess);
            Assert.True(AxisHandler.StartHomeMove(NetId, 0, 1).IsSuccess);
            // Busy is read right after the start and then polled until it clears, after which the
            // flags show only done.
            Assert.True(AxisHandler.GetHomingStatus(NetId, 0).Data);
            WaitUntil(() => !AxisHandler.GetHomingStatus(NetId, 0).Data);
            Assert.Equal(HomeDone, AxisHandler.GetHomingMultiStatus(NetId, 0).Data.word);
            Assert.Equal(0, Position(0));
        }

        [Fact]
        public void HomingAwayFromTheOriginEndsInTheHomeError()
        {
            AxisHandler.SetOnOff(NetId, 0, true);
            AxisHandler.MoveTo(NetId, 0, 500);
            WaitStopped(0);
            // Homing in direction 1 from 500 ends in the home error, and it also raises the axis
            // alarm.
            AxisHandler.StartHomeMove(NetId, 0, 1);
            WaitUntil(() => !AxisHandler.GetHomingStatus(NetId, 0).Data);
            Assert.Equal(HomeError, AxisHandler.GetHomingMultiStatus(NetId, 0).Data.word);
            Assert.Equal(ServoOn | Alarm, AxisHandler.GetAxisFlags(NetId, 0).Data.word);
        }
    }
}
