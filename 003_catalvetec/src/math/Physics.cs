/*
 * Constants and one-line formulas for kinematics, free fall, projectile motion, circular motion
 * and forces in SI units. Each method evaluates its formula directly on its arguments, and those
 * with a guard return 0.0 when the guarded argument is not positive.
 */
using System;

namespace ca.talvetec.math {
	/// <summary>
	/// SI Units: [m] = Metres [kg] = kilogram [s] = seconds
	/// </summary>
	public static class Physics {
		/****************************************************
		* Gravitational Constant	- 6.67428x10^-11	Nm²kg-²
		* @see http://en.wikipedia.org/wiki/Gravitational_constant
		*/
		public const double G = 0.0000000000667428;

		/****************************************************
		* Earth G					- 9.80665			ms-²
		* @see http://en.wikipedia.org/wiki/Standard_gravity
		*/
		public const double g = 9.80665;

		/****************************************************
		* Speed of Light			- 299792458			ms-¹
		* @see http://en.wikipedia.org/wiki/Speed_of_light
		*/
		public const double c = 299792458;

		/****************************************************
		* Coulomb's Constant		- 8.987551787e9		Nm²c-²
		*/
		public const double ke = 8987551787;

		/****************************************************
		* Electron Charge			- 1.602176487e-19	C
		* @see http://en.wikipedia.org/wiki/Electron
		*/
		public const double e = 1.602176487e-19;

		/****************************************************
		* Electron Mass				- 9.10938215e-31	kg
		* @see http://en.wikipedia.org/wiki/Electron
		*/
		public const double me = 9.10938215e-31;

		/****************************************************
		* Proton Mass				- 1.672621637e-27	kg
		* @see http://en.wikipedia.org/wiki/Proton
		*/
		public const double mp = 1.672621637e-27;

		/****************************************************
		* Vacuum Permittivity - 8.854187817e-12 Fm-¹
		*/
		public const double e0 = 8.854187817e-12;

		/****************************************************
		* Vacuum Permeability - 1.256637061e-6 Hm-¹
		*/
		public const double u0 = 1.256637061e-6;

		/****************************************************
		* calcualte Velocity.
		* @param	v0 - initial velocity.
		* @param	a - acceleration.
		* @param	t - time.
		* @return v = v0 + at.
		*/
		public static double kin_calcV1(double v0, double a, double t) {
			// Constant acceleration, e.g. v0 = 2, a = 3, t = 4 gives 14.
			return v0 + (a * t);
		}

		/****************************************************
		* calculate Velocity without final velocity.
		* @param	x0 - initial position
		* @param	x - position
		* @param	v0 -initial velocity
		* @param	a - acceleration
		* @return v = square root: v0^2 + 2a(x - x0)
		*/
		public static double kin_calcV2(double x0, double x, double v0, double a) {
			return Math.Sqrt((v0 * v0) + 2.0 * a * (x - x0));
		}

		/****************************************************
		* calculate Position
		* @param	x0 - initial position
		* @param	v0 - initial velocity
		* @param	v - velocity
		* @param	t - time
		* @return x = x0 + 1/2(u+v)t
		*/
		public static double kin_calcX1(double x0, double v0, double v, double t) {
			// Average of start and end velocity times t, e.g. x0 = 1, v0 = 2, v = 6, t = 3 gives 1
			// + 0.5 × 8 × 3 = 13.
			return x0 + 0.5 * (v0 + v) * t;
		}

		/****************************************************
		* calculate Position without final velocity.
		* @param	x0 - initial position
		* @param	v0 - initial velocity
		* @param	a - acceleration
		* @param	t - time
		* @return x = x0 + ut + 1/2at^2
		*/
		public static double kin_calcX2(double x0, double v0, double a, double t) {
			// e.g. x0 = 0, v0 = 2, a = 4, t = 3 gives 6 + 18 = 24.
			return x0 + v0 * t + 0.5 * a * (t * t);
		}

		/****************************************************
		* calculate Velocity on a falling object.
		* @param	v0 - initial velocity
		* @param	g - gravity (usually)
		* @param	t - time
		* @return v = v0 - gt
		*/
		public static double ff_calcV1(double v0, double g, double t) {
			// Gravity is subtracted, so upward is positive and g is passed as a positive
			// magnitude. The parameter g hides the class constant here, e.g. v0 = 10, g = 9.8, t =
			// 1 gives 0.2.
			return v0 - g * t;
		}

		/****************************************************
		* calculate Velocity of a falling object without the final velocity.
		* @param	y0 - initial position
		* @param	y - position
		* @param	v0 - initial velocity
		* @param	g - goravity
		* @return v = square root(v0^2 - 2g(y-y0))
		*/
		public static double ff_calcV2(double y0, double y, double v0, double g) {
			return Math.Sqrt((v0 * v0) - 2.0 * g * (y - y0));
		}

		/****************************************************
		* calculate Position of a falling object.
		* @param	y0 - initial position
		* @param	v0 - initial velocity
		* @param	v - velocity
		* @param	t - time
		* @return y = y0 + 1/2(v0+vt)
		*/
		public static double ff_calcY1(double y0, double v0, double v, double t) {
			// Same formula as kin_calcX1, with y in place of x.
			return y0 + 0.5 * (v0 + v) * t;
		}

		/****************************************************
		* calculate Position of a falling object without final velocity.
		* @param	y0 - initial position
		* @param	v0 - initial velocity
		* @param	g - goravity
		* @param	t - time
		* @return y = y0 + v0 * t - 1/2 gt^2
		*/
		public static double ff_calcY2(double y0, double v0, double g, double t) {
			// e.g. y0 = 0, v0 = 10, g = 9.8, t = 2 gives 20 − 19.6 = 0.4.
			return y0 + v0 * t - 0.5 * g * (t * t);
		}

		/****************************************************
		* calculate Position of a projectile-motion object (x).
		* @param	v0x - velocity on x.
		* @param	t - time.
		* @return x = v0x * t
		*/
		public static double pm_calcX(double v0x, double t) {
			// Horizontal motion has no acceleration, so x grows linearly from zero; no start
			// offset is added.
			return v0x * t;
		}

		/****************************************************
		* calculate velocity of a projectile-motion object (y).
		* @param	v0y - velocity on y.
		* @param	g - gravity.
		* @param	t - time.
		* @return vy = v0y - g * t
		*/
		public static double pm_calcVy1(double v0y, double g, double t) {
			// Vertical velocity only; the horizontal part stays v0x throughout.
			return v0y - g * t;
		}

		/****************************************************
		* calculate velocity of projectile-motion object (y) without time.
		* @param	y0 - initial position.
		* @param	y - position.
		* @param	v0y - velocity on y.
		* @param	g - gravity.
		* @param	t - time.
		* @return v = square root(v0y^2 - 2g(y - y0))
		*/
		public static double pm_calcVy2(double y0, double y, double v0y, double g) {
			return Math.Sqrt((v0y * v0y) - 2.0 * g * (y - y0));
		}

		/****************************************************
		* calculate position of projectile-motion (y).
		* @param	v0y - velocity on y.
		* @param	g - gravity.
		* @param	t - time.
		* @return y = v0y * t - 1/2 gt^2
		*/
		public static double pm_calcY(double y0, double v0y, double g, double t) {
			// Same formula as ff_calcY2, applied to the vertical part of projectile motion, e.g.
			// y0 = 5, v0y = 0, g = 10, t = 1 gives 0.
			return  y0 + v0y * t - 0.5 * g * (t * t);
		}

		/****************************************************
		* calculate Time of the Projectile-Motion.
		* @param	v0 - inital velocity.
		* @param	g - goravity.
		* @param	theta - in degrees. [60.0]		[19.0]
		* @return t = 2v0sin(theta/180*PI) / g
		*/
		public static double pm_calcT(double v0, double g, double theta) {
			if(g > 0.0)
				return 2.0 * v0 * Math.Sin(theta / 180.0 * Math.PI) / g;

			return 0.0;
		}

		/****************************************************
		* calculate Range of the Projectile-Motion.
		* @param	v0 - inital velocity.
		* @param	g - goravity.
		* @param	theta - in degrees.
		* @return R = v0 sin( 2 theta/180*PI ) / g
		*/
		public static double pm_calcR(double v0, double g, double theta) {
			if(g > 0.0)
				return (v0 * v0) * Math.Sin(2.0 * theta / 180.0 * Math.PI) / g;

			return 0.0;
		}

		/****************************************************
		* calculate Accleration.
		* @param	v - velocity
		* @param	r - radius of circle
		* @return a = v^2 / r
		*/
		public static double ca_Accel(double v, double r) {
			// Centripetal acceleration, e.g. v = 4, r = 2 gives 8.
			if(r > 0.0)
				return (v * v) / r;

			// A zero or negative radius returns 0.0 rather than dividing.
			return 0.0;
		}

		/****************************************************
		* 2nd method of finding the accleration.
		* @param	r - radius of circle
		* @param	t - period.
		* @return 4*PI^2 * r / (t * t)
		*/
		public static double ca_Accel2(double r, double t) {
			// Uses the period: v = 2πr/T, so a = 4π²r/T², e.g. r = 1, T = 2π gives 1.
			if(t > 0.0)
				return (4.0 * Math.PI * Math.PI) * r / (t * t);

			return 0.0;
		}

		/****************************************************
		* calcualte centripental/centrifugal Forces.
		* Centripetal Force	- centre of circle FC<----<
		* Centrifugal Force	- outside of circle FC>--->
		* @param	m - mass.
		* @param	v - velocity.
		* @param	r - radius of circle.
		* @return Fc = mv * v / r
		*/
		public static double ca_Force(double m, double v, double r) {
			// Mass times the ca_Accel result, e.g. m = 3, v = 4, r = 2 gives 24.
			if(r > 0.0)
				return m * (v * v) / r;

			return 0.0;
		}

		/****************************************************
		* calculate static forces
		* @param	n - normal force.
		* @param	u - coefficient.
		* @return Fs = uN(max)
		*/
		public static double f_Static(double n, double u) {
			// Maximum static friction, e.g. N = 50, μ = 0.4 gives 20.
			return n * u;
		}

		/****************************************************
		* Gravitation Forces.
		* @param	m1 - mass 1.
		* @param	m2 - mass 2.
		* @param	d - distance.
		* @return F = G * m1m1 / d^2
		*/
		public static double g_Force(double m1, double m2, double d) {
			// Uses the class constant G, e.g. m1 = m2 = 1e5 kg at d = 1 m gives 0.667428 N.
			if(d > 0.0)
				return G * m1 * m2 / (d * d);

			// A zero or negative distance returns 0.0.
			return 0.0;
		}

		/****************************************************
		* Force of object, aka weight.
		* @param	m - mass.
		* @param	g - goravity.
		* @return F = m * g
		*/
		public static double g_Weight(double m, double g) {
			// The parameter g hides the class constant, so pass Physics.g for Earth weight, e.g.
			// 10 kg gives 98.0665 N.
			return m * g;
		}

		/****************************************************
		* G'n'T objects orbital speed.
		* @param	m - mass.
		* @param	r - radius.
		* @return v = sqrt(GM/r)
		*/
		public static double g_OrbitalSpeed(double m, double r) {
			// e.g. m = 1e11 and r = 6.67428 give G·m/r = 1, so the speed is 1.
			if(r > 0.0)
				return Math.Sqrt(G * m / r);

			return 0.0;
		}

		/****************************************************
		* Keplers law.
		* @param	r - radius.
		* @param	m - mass.
		* @return t = SQRT( 4PI^2 r^3 / GM )
		*/
		public static double g_Kepler(double r, double m) {
			if(m > 0.0)
				return Math.Sqrt((4.0 * Math.PI * Math.PI * r * r * r) / (G * m));

			return 0.0;
		}

		/****************************************************
		* Schwarzschild radius.
		* @param	m - mass of object in kg can be a star like (SUN 1.9x10^30)
		* @return	Schwarzschild radius (nm)
		*/
		public static double g_SchwarzschildRadius(double m) {
			return 1.334856e-10 * m / (c * c);
		}

		/****************************************************
		* Electric Forces.
		* @param	c1 - charge 1.
		* @param	c2 - charge 2.
		* @param	d - distance.
		* @return F = k * c1c1 / r^2
		*/
		public static double e_Force(double c1, double c2, double d) {
			// Coulomb's law with the class constant ke; signed charges give a signed result,
			// negative for unlike charges, e.g. 1e-6 C and −1e-6 C at 1 m give about −0.00899.
			if(d > 0.0)
				return ke * c1 * c2 / (d * d);

			// A zero or negative distance returns 0.0.
			return 0.0;
		}
	}
}
