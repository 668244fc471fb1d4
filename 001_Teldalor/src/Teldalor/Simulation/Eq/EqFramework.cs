/*
 * Keeps a small set of values that satisfy one relation: a setter takes all values but one, stores
 * them and recomputes the missing one through the matching public delegate. Eq2, Eq3 and Eq4
 * differ only in how many values they hold. The constructor stores the initial values without
 * checking them against the delegates. Each delegate must be assigned before the setter that calls
 * it; invoking an unassigned one throws NullReferenceException after the given values have already
 * been stored.
 */
using System;
using Teldalor;
using Teldalor.Simulation;

namespace Teldalor.Simulation.Eq {

    /// <summary>
    /// Two-value relation. With f_y_from_x = x =&gt; 2 * x and f_x_from_y = y =&gt; y / 2, set_x(3)
    /// leaves x = 3 and y = 6, and set_y(10) leaves y = 10 and x = 5.
    /// </summary>
    public class Eq2<Tx, Ty> {

        public Eq2(Tx x0, Ty y0) {
            this.x_value = x0;
            this.y_value = y0;
        }
        
        public Tx x() {
            return this.x_value;
        }

        public Ty y() {
            return this.y_value;
        }

        public void set_x(Tx val_x) {
            this.x_value = val_x;
            // The delegate receives the value just stored, so y follows the latest x; nothing
            // checks that the two delegates are inverses of each other.
            this.y_value = this.f_y_from_x(this.x_value);
        }

        public void set_y(Ty val_y) {
            this.y_value = val_y;
            this.x_value = this.f_x_from_y(this.y_value);
        }

        private Tx x_value;
        private Ty y_value;

        /// <summary>
        /// Public so callers can plug in the relation after construction; either delegate may stay
        /// null if its setter is never used.
        /// </summary>
        public Func<Ty, Tx> f_x_from_y;
        public Func<Tx, Ty> f_y_from_x;
    }

    /// <summary>
    /// Three-value relation: any two given values fix the third, e.g. f_z_from_xy = (x, y) =&gt; x
    /// * y with set_xy(2, 3) gives z = 6.
    /// </summary>
    public class Eq3<Tx, Ty, Tz> {

        public Eq3(Tx x0, Ty y0, Tz z0) {
            this.x_value = x0;
            this.y_value = y0;
            this.z_value = z0;
        }
        
        public Tx x() {
            return this.x_value;
        }

        public Ty y() {
            return this.y_value;
        }

        public Tz z() {
            return this.z_value;
        }

        public void set_xy(Tx val_x, Ty val_y) {
            this.x_value = val_x;
            this.y_value = val_y;
            this.z_value = this.f_z_from_xy(this.x_value, this.y_value);
        }

        public void set_xz(Tx val_x, Tz val_z) {
            this.x_value = val_x;
            this.z_value = val_z;
            this.y_value = this.f_y_from_xz(this.x_value, this.z_value);
        }

        public void set_yz(Ty val_y, Tz val_z) {
            this.y_value = val_y;
            this.z_value = val_z;
            this.x_value = this.f_x_from_yz(this.y_value, this.z_value);
        }

        private Tx x_value;
        private Ty y_value;
        private Tz z_value;

        public Func<Ty, Tz, Tx> f_x_from_yz;
        public Func<Tx, Tz, Ty> f_y_from_xz;
        public Func<Tx, Ty, Tz> f_z_from_xy;
    }

    /// <summary>
    /// Four-value relation; each set_ method names the three values it takes, and the fourth comes
    /// from the f_ delegate named after it.
    /// </summary>
    public class Eq4<Tx, Ty, Tz, Tw> {

        public Eq4(Tx x0, Ty y0, Tz z0, Tw w0) {
            this.x_value = x0;
            this.y_value = y0;
            this.z_value = z0;
            this.w_value = w0;
        }
        
        public Tx x() {
            return this.x_value;
        }

        public Ty y() {
            return this.y_value;
        }

        public Tz z() {
            return this.z_value;
        }

        public Tw w() {
            return this.w_value;
        }

        public void set_xyz(Tx val_x, Ty val_y, Tz val_z) {
            this.x_value = val_x;
            this.y_value = val_y;
            this.z_value = val_z;
            this.w_value = this.f_w_from_xyz(this.x_value, this.y_value, this.z_value);
        }

        public void set_xyw(Tx val_x, Ty val_y, Tw val_w) {
            this.x_value = val_x;
            this.y_value = val_y;
            this.w_value = val_w;
            this.z_value = this.f_z_from_xyw(this.x_value, this.y_value, this.w_value);
        }

        public void set_xzw(Tx val_x, Tz val_z, Tw val_w) {
            this.x_value = val_x;
            this.z_value = val_z;
            this.w_value = val_w;
            this.y_value = this.f_y_from_xzw(this.x_value, this.z_value, this.w_value);
        }

        public void set_yzw(Ty val_y, Tz val_z, Tw val_w) {
            this.y_value = val_y;
            this.z_value = val_z;
            this.w_value = val_w;
            this.x_value = this.f_x_from_yzw(this.y_value, this.z_value, this.w_value);
        }

        private Tx x_value;
        private Ty y_value;
        private Tz z_value;
        private Tw w_value;

        public Func<Ty, Tz, Tw, Tx> f_x_from_yzw;
        public Func<Tx, Tz, Tw, Ty> f_y_from_xzw;
        public Func<Tx, Ty, Tw, Tz> f_z_from_xyw;
        public Func<Tx, Ty, Tz, Tw> f_w_from_xyz;
    }
}
