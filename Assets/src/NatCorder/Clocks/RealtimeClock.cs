/*
 * Derives nanosecond timestamps from a Stopwatch that starts lazily on the first timestamp read,
 * so that read returns 0. Pausing stops the stopwatch, which leaves the paused span out of later
 * timestamps.
 */
namespace NatCorder.Clocks {

    using System;
    using System.Runtime.CompilerServices;
    using System.Diagnostics;
    using NatCorder.Internal;
    using MethodImplOptions = System.Runtime.CompilerServices.MethodImplOptions;

    [@Doc(@"RealtimeClock")]
    public sealed class RealtimeClock : IClock {

        private readonly Stopwatch stopwatch;

        [@Doc(@"Timestamp")]
        public long timestamp {
            [MethodImpl(MethodImplOptions.Synchronized)] get {
                var ticks = this.stopwatch.Elapsed.Ticks;
                // TimeSpan ticks are 100 ns each, so multiplying by 100 gives nanoseconds.
                var stamp = ticks * 100L;
                // This runs after the sample is taken, and it also resumes a paused clock whenever
                // timestamp is read.
                if (!this.stopwatch.IsRunning) {
                    this.stopwatch.Start();
                };
                return stamp;
            }
        }

        [@Doc(@"RealtimeClockPaused")]
        public bool Paused {
            [MethodImpl(MethodImplOptions.Synchronized)] get => !this.stopwatch.IsRunning;
            [MethodImpl(MethodImplOptions.Synchronized)] set {
                var m = value ? (Action)this.stopwatch.Stop : this.stopwatch.Start;
                m();
            }
        }

        public RealtimeClock () => this.stopwatch = new Stopwatch();
    }
}
