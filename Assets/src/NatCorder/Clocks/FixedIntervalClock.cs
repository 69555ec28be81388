/*
 * Produces synthetic nanosecond timestamps from a tick count under an instance lock, spacing them
 * by a fixed interval instead of by wall time. With autoTick, each timestamp read uses up one
 * tick. Without it, the caller advances the count through Tick.
 */
namespace NatCorder.Clocks {

    using System.Runtime.CompilerServices;
    using NatCorder.Internal;
    using MethodImplOptions = System.Runtime.CompilerServices.MethodImplOptions;

    [@Doc(@"FixedIntervalClock")]
    public sealed class FixedIntervalClock : IClock {

        [@Doc(@"FixedIntervalClockInterval")]
        public double interval { get; set; }
        private readonly bool autoTick;
        private int ticks;

        [@Doc(@"Timestamp")]
        public long timestamp {
            [MethodImpl(MethodImplOptions.Synchronized)] get {
                // Post-increment returns the current tick and then advances it. At 30 fps,
                // successive reads give 0, 33333333 and 66666666 ns, because the cast truncates.
                var ticks = this.autoTick ? this.ticks++ : this.ticks;
                var stamp = (long)(ticks * this.interval * 1e+9);
                return stamp;
            }
        }

        [@Doc(@"FixedIntervalClockCtorFramerate")]
        public FixedIntervalClock (int framerate, bool autoTick = true) : this(1.0 / framerate, autoTick) { }

        [@Doc(@"FixedIntervalClockCtorInterval")]
        public FixedIntervalClock (double interval, bool autoTick = true) {
            this.interval = interval;
            this.ticks = 0;
            this.autoTick = autoTick;
        }

        [@Doc(@"FixedIntervalClockTick"), MethodImpl(MethodImplOptions.Synchronized)]
        public void Tick () => ++ticks;
    }
}
