/*
 * Complex number whose operators each return a new Complex, leaving both operands unchanged.
 */
namespace ca.talvetec.math {
	public class Complex {
		public double Real;
		public double Imaginary;

		/********************************************************
		* @constructor
		*/
		public Complex() {
			Real = 0.0;
			Imaginary = 0.0;
		}

		/********************************************************
		* @constructor
		* @param real
		* @param imaginary
		*/
		public Complex(double real, double imaginary) {
			Real = real;
			Imaginary = imaginary;
		}

		/********************************************************
		* Add two complex numbers
		* @param c1 complex number 1
		* @param c2 complex number 2
		* @return result
		*/
		public static Complex operator +(Complex c1, Complex c2) {
			return new Complex(c1.Real + c2.Real, c1.Imaginary + c2.Imaginary);
		}

		/********************************************************
		* Subtract two complex numbers
		* @param c1 complex number 1
		* @param c2 complex number 2
		* @return result
		*/
		public static Complex operator -(Complex c1, Complex c2) {
			return new Complex(c1.Real - c2.Real, c1.Imaginary - c2.Imaginary);
		}

		/********************************************************
		* Multiply two complex numbers
		* @param c1 complex number 1
		* @param c2 complex number 2
		* @return result
		*/
		public static Complex operator *(Complex c1, Complex c2) {
			// (a+bi)(c+di) = (ac − bd) + (bc + ad)i, e.g. (1+2i)(3+4i) gives −5 + 10i.
			return new Complex((c1.Real * c2.Real) - (c1.Imaginary * c2.Imaginary), (c1.Imaginary * c2.Real) + (c1.Real * c2.Imaginary));
		}

		/********************************************************
		* Division two complex numbers
		* @param c1 complex number 1
		* @param c2 complex number 2
		* @return result
		*/
		public static Complex operator /(Complex c1, Complex c2) {
			// Multiplies by the conjugate of c2 and divides by its squared magnitude. E.g.
			// (1+2i)/(3+4i): |c2|² = 25, real part (3+8)/25 = 0.44, imaginary part (6−4)/25 =
			// 0.08. A zero c2 makes the divisor 0, so the parts come out infinite or NaN.
			double c2_mag = (c2.Real * c2.Real) + (c2.Imaginary * c2.Imaginary);
			return new Complex(((c1.Real * c2.Real) + (c1.Imaginary * c2.Imaginary)) / c2_mag, ((c1.Imaginary * c2.Real) - (c1.Real * c2.Imaginary)) / c2_mag);
		}

		/********************************************************
		* Complex conjugate.
		* @return result
		*/
		public Complex Conjugate() {
			// Negates only the imaginary part; z times its conjugate gives |z|² with a zero
			// imaginary part.
			return new Complex(Real, -Imaginary);
		}
	}
}
