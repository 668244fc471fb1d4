/*
 * Animates two bodies, one starting at the origin and one at 0.9832898912 AU, as they move under
 * mutual Newtonian gravity, and shows each as a button placed 100 pixels per AU from the form's
 * centre. Form1_Load builds the model as four double-buffered State values, two positions and two
 * velocities, whose step functions read Cached separation and acceleration vectors, all registered
 * with the global managers. Form1_Shown then loops on the UI thread: it advances every State,
 * draws from the current positions, flushes caches and commits states, and pumps window messages
 * until FormClosed sets Exit.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Teldalor.Simulation;
using Teldalor.Simulation.Eq;

namespace SimulationCSharp {
    public class Form1 : Form {

        /// <summary>
        /// Small 2D vector in SI units for positions, velocities and accelerations; as a struct,
        /// each operator returns a new value and leaves its operands unchanged.
        /// </summary>
        private struct Vec {

            public double X;
            public double Y;

            public Vec(double x, double y) {
                this.X = x;
                this.Y = y;
            }

            /// <summary>
            /// Euclidean length, e.g. (3, 4) gives 5.
            /// </summary>
            public double Norm() {
                return Math.Sqrt(this.X * this.X + this.Y * this.Y);
            }
            
            // V1 + V2
            public static Vec operator+ (Vec v1, Vec v2) {
                return new Vec(v1.X + v2.X, v1.Y + v2.Y);
            }
            
            // V1 - V2
            public static Vec operator- (Vec v1, Vec v2) {
                return new Vec(v1.X - v2.X, v1.Y - v2.Y);
            }

            // k * V1
            public static Vec operator* (double k, Vec v) {
                return new Vec(k * v.X, k * v.Y);
            }
            
            // V1 * k
            public static Vec operator* (Vec v, double k) {
                return new Vec(v.X * k, v.Y * k);
            }
            
            // V1 / k
            public static Vec operator/ (Vec v, double k) {
                return new Vec(v.X / k, v.Y / k);
            }

        }


        public Form1() {
            this.InitializeComponent();
        }

        private bool Exit = false;

        // Constants
        private double AU = 149597870691; // m
        private double Year = 31558149.7635456;
        private double G = 6.673E-11;
        private double M = 1.98892E30; // kg
        private double m = 5.9742E24; // kg
        
        private Vec vm0 = new Vec(30287, 0); // m/s

        // Time
        private double TScale = 1 * 7 * 24 * 60 * 60; // 1 Second => 1 Week
        /// <summary>
        /// Ticks count 100 ns units, so dividing by 10^7 gives seconds. The value is taken at
        /// construction, so the first interval includes load time and is cut down to 0.05 s.
        /// </summary>
        private double t1 = System.DateTime.Now.Ticks / 10000000.0; // s

        /// <summary>
        /// Simulated seconds for the current step, written in Form1_Shown before Update so every
        /// step function reads the same value.
        /// </summary>
        private double dt;
        
        // "Real" Values
        private State<Vec> sM;
        private State<Vec> sm;
        private State<Vec> vM;
        private State<Vec> vm;

        // Intermediate Values
        private Cached<Vec> r_mM, r_Mm;
        private Cached<Vec> gm, gM;
        
        // Form1
        private void Form1_Load (object sender, EventArgs e) {
            // The lambdas refer to states assigned further down, which works because nothing is
            // evaluated until the first Update. r_mM points from the second body to the first, and
            // r_Mm the other way.
            this.r_mM = new Cached<Vec>(() => this.sM.v() - this.sm.v());
            this.r_Mm = new Cached<Vec>(() => this.sm.v() - this.sM.v());

            // G*m_other*r/|r|^3 has magnitude G*m_other/|r|^2 along r, so each acceleration points
            // toward the other body; it is computed once per step and reused until ManagerCached
            // flushes.
            this.gm = new Cached<Vec>(() =>  G * M * this.r_mM.v() / Math.Pow(this.r_mM.v().Norm(), 3));
            this.gM = new Cached<Vec>(() =>  G * m * this.r_Mm.v() / Math.Pow(this.r_Mm.v().Norm(), 3));

            // Explicit Euler steps: a new position adds the start-of-step velocity times dt, and a
            // new velocity adds the acceleration from start-of-step positions, because every State
            // reads Current until ManagerState.Flush.
            this.sM = new State<Vec>(new Vec(0, 0), x => {
                return x + this.vM.v() * this.dt;
            });
            this.sm = new State<Vec>(new Vec(0, 0.9832898912 * AU), x => {
                return x + this.vm.v() * this.dt;
            });
            
            this.vM = new State<Vec>(new Vec(0, 0), x => {
                return x + this.gM.v() * this.dt;
            });
            
            this.vm = new State<Vec>(vm0, x => {
                return x + this.gm.v() * this.dt;
            });
        }
        
        private void Form1_FormClosed(object sender, FormClosedEventArgs e) {
            this.Exit = true;
        }
        
        private void Form1_Shown (object sender, EventArgs e) {
            // Loops inside the Shown handler rather than on a timer; Application.DoEvents at the
            // end of each pass keeps the form responsive and lets FormClosed set Exit.
            while (!this.Exit) {
                double ts = System.DateTime.Now.Ticks / 10000000.0; // s
                // A step covers the real seconds since the last one, at most 0.05, so dt is at
                // most 0.05 * 604800 = 30240.
                this.dt = this.TScale * Math.Min(ts - this.t1, 0.05);
                this.t1 = ts;

                // First : Register all calculations
                ManagerState.TheManagerState.Update();

                // Screen Y grows downward, so Y is subtracted. At 100 pixels per AU the second
                // body starts (int)98.33 = 98 pixels above centre. Left and Top place the button's
                // corner, not its centre.
                this.btnSun.Left = this.Width / 2 + (int)(100 * this.sM.v().X / AU);
                this.btnSun.Top = this.Height / 2 - (int)(100 * this.sM.v().Y / AU);
                
                this.btnEarth.Left = this.Width / 2 + (int)(100 * this.sm.v().X / AU);
                this.btnEarth.Top = this.Height / 2 - (int)(100 * this.sm.v().Y / AU);

                // Final : change state
                ManagerCached.TheManagerCached.Flush();
                // Commits every Next computed by Update; together with the cache flush above, the
                // next pass recomputes separations and accelerations from the new positions.
                ManagerState.TheManagerState.Flush();
                
                Application.DoEvents();
            }
        }

        private Button btnSun;
        private Button btnEarth;
        
        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        
        /// <summary>
        /// Required method for Designer support.
        /// - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.btnSun = new System.Windows.Forms.Button();
            this.btnEarth = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnSun
            // 
            this.btnSun.Location = new System.Drawing.Point(115, 108);
            this.btnSun.Name = "btnSun";
            this.btnSun.Size = new System.Drawing.Size(41, 39);
            this.btnSun.TabIndex = 0;
            this.btnSun.Text = "Sun";
            this.btnSun.UseVisualStyleBackColor = true;
            // 
            // btnEarth
            // 
            this.btnEarth.Location = new System.Drawing.Point(204, 108);
            this.btnEarth.Name = "btnEarth";
            this.btnEarth.Size = new System.Drawing.Size(41, 39);
            this.btnEarth.TabIndex = 1;
            this.btnEarth.Text = "Earth";
            this.btnEarth.UseVisualStyleBackColor = true;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.Controls.Add(this.btnEarth);
            this.Controls.Add(this.btnSun);
            this.Name = "Form1";
            this.Text = "Form1";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Shown += new System.EventHandler(this.Form1_Shown);
            this.ResumeLayout(false);
            
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
