/*
 * Tests the Teldalor.Simulation library and its window: Cached, State and Diff values are stepped
 * through singleton managers, where Update computes new values from old ones and Flush publishes
 * them or clears caches. The Eq2, Eq3 and Eq4 relations store the variables given to a setter and
 * derive the remaining one. A StateX machine is stepped through ManagerX. Form1 animates an Earth
 * button around a Sun button. Casts to int read the same value as v() or d().
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Teldalor.Simulation;
using Teldalor.Simulation.Eq;
using Teldalor.Simulation.StateX;
using Xunit;

// The managers are process-wide, so no two tests step them at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests {

    public class TeldalorTests {

        [Fact]
        public void CachedComputesOncePerStepUntilRemoved() {
            int calls = 0;
            // The function returns the new call count, so each value read shows how many times it
            // ran.
            var cached = new Cached<int>(() => ++calls);
            Assert.Equal(1, cached.v());
            // The second read is cached and stays 1.
            Assert.Equal(1, cached.v());
            ManagerCached.TheManagerCached.Flush();
            Assert.Equal(2, (int)cached);
            // After Remove the manager's Flush no longer clears this cache, so v() keeps returning
            // 2 without calling again.
            cached.Remove();
            ManagerCached.TheManagerCached.Flush();
            Assert.Equal(2, cached.v());
        }

        [Fact]
        public void StateUpdatesFromOldValuesAndFlushPublishes() {
            State<int> a = null, b = null;
            a = new State<int>(1, x => b.v());
            b = new State<int>(2, x => a.v());
            // Both updates read old values: a gets 2 and b gets 1, and a still reads 1 until
            // Flush.
            ManagerState.TheManagerState.Update();
            Assert.Equal(1, a.v());
            ManagerState.TheManagerState.Flush();
            Assert.Equal(2, a.v());
            Assert.Equal(1, (int)b);
            a.Remove();
            b.Remove();
        }

        [Fact]
        public void DiffGivesNewReadingMinusPrevious() {
            var readings = new Queue<int>(new[] { 4, 10 });
            // FuncSub is a static field shared by every Diff<int>, so it is set before the diff is
            // built.
            Diff<int>.FuncSub = (x, y) => x - y;
            var diff = new Diff<int>(1, () => readings.Dequeue());
            ManagerDiff.TheManagerDiff.Update();
            // The reading 4 minus the initial 1 gives 3.
            Assert.Equal(3, diff.d());
            ManagerDiff.TheManagerDiff.Update();
            // The reading 10 minus the previous 4 gives 6.
            Assert.Equal(6, (int)diff);
            diff.Remove();
        }

        [Fact]
        public void EqSettersStoreGivenValuesAndDeriveTheRest() {
            var eq2 = new Eq2<int, int>(0, 0) { f_y_from_x = x => 2 * x, f_x_from_y = y => y / 2 };
            // set_x keeps 3 and derives y as 2 × 3 = 6.
            eq2.set_x(3);
            Assert.Equal(new[] { 3, 6 }, new[] { eq2.x(), eq2.y() });
            // set_y keeps 10 and derives x as 10 / 2 = 5.
            eq2.set_y(10);
            Assert.Equal(new[] { 5, 10 }, new[] { eq2.x(), eq2.y() });

            // x + y + z = 10
            var eq3 = new Eq3<int, int, int>(0, 0, 0) {
                f_x_from_yz = (y, z) => 10 - y - z, f_y_from_xz = (x, z) => 10 - x - z, f_z_from_xy = (x, y) => 10 - x - y
            };
            // z is derived as 10 − 1 − 2 = 7.
            eq3.set_xy(1, 2);
            Assert.Equal(new[] { 1, 2, 7 }, new[] { eq3.x(), eq3.y(), eq3.z() });
            // y is derived as 10 − 3 − 4 = 3.
            eq3.set_xz(3, 4);
            Assert.Equal(new[] { 3, 3, 4 }, new[] { eq3.x(), eq3.y(), eq3.z() });
            // x is derived as 10 − 5 − 1 = 4.
            eq3.set_yz(5, 1);
            Assert.Equal(new[] { 4, 5, 1 }, new[] { eq3.x(), eq3.y(), eq3.z() });

            // x + y + z + w = 20
            var eq4 = new Eq4<int, int, int, int>(0, 0, 0, 0) {
                f_x_from_yzw = (y, z, w) => 20 - y - z - w, f_y_from_xzw = (x, z, w) => 20 - x - z - w,
                f_z_from_xyw = (x, y, w) => 20 - x - y - w, f_w_from_xyz = (x, y, z) => 20 - x - y - z
            };
            // w is derived as 20 − 1 − 2 − 3 = 14.
            eq4.set_xyz(1, 2, 3);
            Assert.Equal(new[] { 1, 2, 3, 14 }, new[] { eq4.x(), eq4.y(), eq4.z(), eq4.w() });
            // z is derived as 20 − 4 − 5 − 6 = 5.
            eq4.set_xyw(4, 5, 6);
            Assert.Equal(new[] { 4, 5, 5, 6 }, new[] { eq4.x(), eq4.y(), eq4.z(), eq4.w() });
            // y is derived as 20 − 7 − 8 − 1 = 4.
            eq4.set_xzw(7, 8, 1);
            Assert.Equal(new[] { 7, 4, 8, 1 }, new[] { eq4.x(), eq4.y(), eq4.z(), eq4.w() });
            // x is derived as 20 − 2 − 3 − 4 = 11.
            eq4.set_yzw(2, 3, 4);
            Assert.Equal(new[] { 11, 2, 3, 4 }, new[] { eq4.x(), eq4.y(), eq4.z(), eq4.w() });
        }

        [Fact]
        public void StateXJumpsOnFirstTrueConditionAfterFlush() {
            bool go = false;
            int calls = 0;
            var machine = new StateX<int>(1);
            // Both jumps share one condition, so once go is true the first one, to 2, is taken and
            // 3 is never reached.
            machine.Jumps[1] = new List<Teldalor.Tuple<Func<bool>, int>> {
                new Teldalor.Tuple<Func<bool>, int>(() => go, 2),
                new Teldalor.Tuple<Func<bool>, int>(() => go, 3)
            };
            machine.Jumps[2] = new List<Teldalor.Tuple<Func<bool>, int>>();
            // y exists only in state 1, and the call count shows it is computed once per step.
            machine.CachedVarsOfState[1] = new Dictionary<string, CachedVarOfState> {
                { "y", new CachedVarOfState(() => ++calls) }
            };

            ManagerX.TheManagerX.Update();
            ManagerX.TheManagerX.Flush();
            // With go false no jump fires.
            Assert.Equal(1, machine.Current);
            Assert.Equal(1, machine.GetCachedVar("y"));
            Assert.Equal(1, machine.GetCachedVar("y"));
            ManagerX.TheManagerX.Update();
            ManagerX.TheManagerX.Flush();
            // The next step recomputes y.
            Assert.Equal(2, machine.GetCachedVar("y"));

            go = true;
            ManagerX.TheManagerX.Update();
            // Update chose the jump, but Current changes only at Flush.
            Assert.Equal(1, machine.Current);
            ManagerX.TheManagerX.Flush();
            Assert.Equal(2, machine.Current);
            // State 2 has no cached vars, so asking for y throws KeyNotFoundException.
            Assert.Throws<KeyNotFoundException>(() => machine.GetCachedVar("y"));
        }

        [Fact]
        public void EarthMovesAroundTheSunInTheWindow() {
            var form = new SimulationCSharp.Form1();
            // The tick fires on the UI thread inside Application.Run after two seconds, records
            // the positions and closes the form, which ends Run.
            var timer = new Timer { Interval = 2000 };
            Point centre = Point.Empty, sun = Point.Empty, earth = Point.Empty;
            var clock = new System.Diagnostics.Stopwatch();
            // The stopwatch runs from Load to the tick and measures how long the animation ran.
            form.Load += (sender, e) => clock.Start();
            timer.Tick += (sender, e) => {
                timer.Stop();
                clock.Stop();
                // The centre comes from the form's outer Width and Height.
                centre = new Point(form.Width / 2, form.Height / 2);
                sun = form.Controls["btnSun"].Location;
                earth = form.Controls["btnEarth"].Location;
                form.Close();
            };
            timer.Start();
            Application.Run(form);

            Assert.Equal(centre, sun);
            // It starts right above the Sun at (centre.X, centre.Y - 98) and moves to the right.
            Assert.InRange(earth.X, centre.X + 2, centre.X + 50);
            Assert.InRange(earth.Y, centre.Y - 100, centre.Y - 90);
            // One second in the window is one week of the orbit.
            double turned = Math.Atan2(earth.X - centre.X, centre.Y - earth.Y);
            // Each elapsed second counts as 604800 seconds of orbit. The result is used as a
            // fraction of a full turn, so the last number acts as the length of one turn in
            // seconds. For about 2 seconds this gives about 0.038 turn, or 0.24 rad, which puts
            // Earth roughly 23 pixels right of the centre and 95 above it.
            double weeks = clock.Elapsed.TotalSeconds * 7 * 24 * 60 * 60 / 31558149.7635456;
            // The measured angle must be between 0.8 and 1.25 times the expected angle.
            Assert.InRange(turned / (2 * Math.PI * weeks), 0.8, 1.25);
        }
    }
}
