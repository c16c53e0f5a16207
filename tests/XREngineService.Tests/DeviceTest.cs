using System;
using System.Diagnostics;
using System.Threading;
using Xunit;
using XREngineService.sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace XREngineService.Tests
{
    /// <summary>
    /// The stand-in's state is process-wide: the tests run one at a time, each on a freshly loaded
    /// device.
    /// </summary>
    public abstract class DeviceTest
    {
        protected const int NetId = 0;

        protected DeviceTest()
        {
            Assert.True(MasterDeviceHandler.LoadDevice().IsSuccess);
        }

        /// <summary>
        /// Polls until the condition holds, for at most 10 seconds.
        /// </summary>
        protected static void WaitUntil(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "timed out");
                Thread.Sleep(5);
            }
        }
    }
}
