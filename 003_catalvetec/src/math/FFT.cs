/*
 * Computes a radix-2 complex FFT on arrays of interleaved real and imaginary parts. Forward and
 * Inverse first copy input into output in bit-reversed order, then run butterfly passes in place
 * on output. Both arrays must have equal length and that length must be a power of two; otherwise
 * nothing is written.
 */
using System;

namespace ca.talvetec.math {
	public class FFT {
		private void Calculate(double[] input, bool inverse) {
			// The sign of pi sets the twiddle direction: negative for forward, positive for
			// inverse.
			double _pi = (inverse) ? Math.PI : -Math.PI;
			for(int _n = input.Length/2, _m=1; _m<_n; _m<<=1) {
				int _mTwo = _m<<1;
				double _theta = _pi / _m;
				double _tmpSin = Math.Sin(_theta * 0.5);
				// The twiddle factor advances by recurrence instead of calling sin and cos each
				// step. _wTmp holds (cos theta - 1, sin theta), so adding w times _wTmp to w
				// rotates w by theta.
				double[] _wTmp = new double[2]{-2 * _tmpSin * _tmpSin, Math.Sin(_theta)};
				double[] _wPow = new double[2]{1, 0};
				for(int _i=0; _i<_m; _i++) {
					for(int _j=_i; _j<_n; _j+=_mTwo) {
						// This is the array index of the butterfly partner, m complex slots after
						// _j.
						int _partner = (_j + _m) * 2;
						double[] _tmp = new double[2]{
							_wPow[0]*input[_partner] - _wPow[1]*input[_partner+1],
							_wPow[1]*input[_partner] + _wPow[0]*input[_partner+1]
						};
						input[_partner] = input[_j*2] - _tmp[0];
						input[_partner+1] = input[_j*2+1] - _tmp[1];
						input[_j*2] += _tmp[0];
						input[_j*2+1] += _tmp[1];
					}
					double _tmpDouble = _wTmp[0] * _wPow[0] - _wTmp[1] * _wPow[1] + _wPow[0];
					_wPow[1] = _wTmp[1] * _wPow[0] + _wTmp[0] * _wPow[1] + _wPow[1];
					_wPow[0] = _tmpDouble;
				}
			}
		}

		private void Rearrange(double[] input, double[] output) {
			int _j = 0;
			for(int _n=input.Length/2, _i=0; _i<_n; _i++) {
				output[_j*2] = input[_i*2];
				output[_j*2+1] = input[_i*2+1];
				int _k=_n;
				// Steps _j as a bit-reversed counter: it clears set bits from the top down, then
				// sets the first clear bit.
				while((_j & (_k=_k>>1)) != 0)
					_j &= ~_k;
				_j |= _k;
			}
		}

		public void Forward(double[] input, double[] output) {
			if(input != null && output != null && input.Length == output.Length && input.Length >= 1 && (input.Length & (input.Length-1)) == 0) {
				Rearrange(input, output);
				Calculate(output, false);
			}
		}

		public void Inverse(double[] input, double[] output) {
			if(input != null && output != null && input.Length == output.Length && input.Length >= 1 && (input.Length & (input.Length-1)) == 0) {
				Rearrange(input, output);
				Calculate(output, true);
				// Dividing by the complex count, length/2, makes Forward followed by Inverse
				// return the original input.
				double _scale = 1 / (output.Length * 0.5);
				for(int _i=0; _i<output.Length; _i++) {
					output[_i] *= _scale;
				}
			}
		}
	}
}
