/*
 * Converts colours stored in a Point between RGB, HSV and HSL, and applies power-law gamma and the
 * sRGB transfer curve. Hue is in degrees from 0 to 360, and the other components keep the input's
 * scale. The HSV and HSL conversions return a fresh Point without copying w, while the gamma and
 * sRGB methods carry rgb.w into the result.
 */
using System;
using ca.talvetec.math;

namespace ca.talvetec.math.image {
	public static class Colour {
		// RGB
		public static Point RGB2HSV(Point rgb) {
			Point _result = new Point();
			double _tmpmax = Math.Max(rgb.x, Math.Max(rgb.y, rgb.z));
			double _tmpmin = Math.Min(rgb.x, Math.Min(rgb.y, rgb.z));
			double _delta = _tmpmax - _tmpmin;
			// The largest channel picks the hue sector. For example, with rgb (1, 0.5, 0) the max
			// is x and delta is 1, so hue = ((0.5 - 0) / 1 + 6) % 6 = 0.5, which becomes 30
			// degrees. The +6 and %6 wrap negative red-sector values into 0..6, and grey (delta 0)
			// gets hue 0 instead of a division by zero.
			if(_delta == 0)
				_result.x = 0;
			else if(_tmpmax == rgb.x)
				_result.x = (((rgb.y - rgb.z)/_delta) + 6) % 6;
			else if(_tmpmax == rgb.y)
				_result.x = ((rgb.z - rgb.x)/_delta) + 2;
			else if(_tmpmax == rgb.z)
				_result.x = ((rgb.x - rgb.y)/_delta) + 4;
			_result.x *= 60;
			_result.z = _tmpmax;
			if(_delta == 0)
				_result.y = 0;
			else
				_result.y = _delta / _result.z;
			return _result;
		}

		public static Point HSV2RGB(Point hsv) {
			double _c = hsv.z * hsv.y;
			double _tmpX = hsv.x / 60;
			// _tmpY is the middle channel before the offset and rises and falls linearly within
			// each 60-degree sector. For example, hue 90 gives _tmpX 1.5, so _tmpY = c * (1 - |1.5
			// - 1|) = 0.5c.
			double _tmpY = _c * (1 - Math.Abs(_tmpX % (2) - 1));
			Point _result = new Point();
			// Each sector places chroma and _tmpY in a different channel order, and a hue of 300
			// or more falls into the last branch.
			if(_tmpX < 1)
				_result.SetPoint(_c, _tmpY, 0);
			else if(_tmpX < 2)
				_result.SetPoint(_tmpY, _c, 0);
			else if(_tmpX < 3)
				_result.SetPoint(0, _c, _tmpY);
			else if(_tmpX < 4)
				_result.SetPoint(0, _tmpY, _c);
			else if(_tmpX < 5)
				_result.SetPoint(_tmpY, 0, _c);
			else
				_result.SetPoint(_c, 0, _tmpY);
			// Adding m = value - chroma lifts every channel so that the largest equals value.
			double _m = hsv.z - _c;
			_result.x += _m;
			_result.y += _m;
			_result.z += _m;
			return _result;
		}

		public static Point RGB2HSL(Point rgb) {
			Point _result = new Point();
			double _m = Math.Max(rgb.x, Math.Max(rgb.y, rgb.z));
			double _tmpmin = Math.Min(rgb.x, Math.Min(rgb.y, rgb.z));
			double _c = _m - _tmpmin;
			if(_c == 0)
				_result.x = 0;
			else if(_m == rgb.x)
				_result.x = (((rgb.y - rgb.z)/_c) + 6) % 6;
			else if(_m == rgb.y)
				_result.x = ((rgb.z - rgb.x)/_c) + 2;
			else if(_m == rgb.z)
				_result.x = ((rgb.x - rgb.y)/_c) + 4;
			_result.x *= 60;
			_result.z = 0.5 * (_m + _tmpmin);
			// HSL saturation divides chroma by 1 - |2L - 1|. For example, rgb (1, 0.5, 0) gives L
			// 0.5 and chroma 1, so saturation is 1.
			if(_c == 0)
				_result.y = 0;
			else
				_result.y = _c / (1 - Math.Abs(2 * _result.z - 1));
			return _result;
		}

		public static Point HSL2RGB(Point hsl) {
			double _c = (1 - Math.Abs(2 * hsl.z - 1)) * hsl.y;
			double _tmpX = hsl.x / 60;
			double _tmpY = _c * (1 - Math.Abs(_tmpX % (2) - 1));
			Point _result = new Point();
			if(_tmpX < 1)
				_result.SetPoint(_c, _tmpY, 0);
			else if(_tmpX < 2)
				_result.SetPoint(_tmpY, _c, 0);
			else if(_tmpX < 3)
				_result.SetPoint(0, _c, _tmpY);
			else if(_tmpX < 4)
				_result.SetPoint(0, _tmpY, _c);
			else if(_tmpX < 5)
				_result.SetPoint(_tmpY, 0, _c);
			else
				_result.SetPoint(_c, 0, _tmpY);
			// m = L - c/2 centres the channels around the lightness.
			double _m = hsl.z - 0.5 * _c;
			_result.x += _m;
			_result.y += _m;
			_result.z += _m;
			return _result;
		}

		/// <summary>
		/// Gamma raises each channel to the given power, so InverseGamma with the same gamma undoes
		/// it for non-negative channels.
		/// </summary>
		public static Point Gamma(Point rgb, double gamma) {
			return new Point(Math.Pow(rgb.x, gamma), Math.Pow(rgb.y, gamma), Math.Pow(rgb.z, gamma), rgb.w);
		}
		public static Point InverseGamma(Point rgb, double gamma) {
			return Gamma(rgb, 1 / gamma);
		}

		public static Point SrgbTransformation(Point rgb) {
			// 5/12 equals 1/2.4, the exponent of the sRGB curve. Values at or below 0.0031308 use
			// the linear segment instead.
			double _invGamma = 5.0/12.0;
			return new Point((rgb.x <= 0.0031308) ? (12.92 * rgb.x) : (1.055 * Math.Pow(rgb.x, _invGamma) - 0.055),
				(rgb.y <= 0.0031308) ? (12.92 * rgb.y) : (1.055 * Math.Pow(rgb.y, _invGamma) - 0.055),
				(rgb.z <= 0.0031308) ? (12.92 * rgb.z) : (1.055 * Math.Pow(rgb.z, _invGamma) - 0.055),
				rgb.w);
		}
		public static Point SrgbReverseTransformation(Point rgb) {
			// This undoes SrgbTransformation: encoded values up to 0.04045 are divided by 12.92,
			// and larger ones are raised to 2.4.
			return new Point((rgb.x <= 0.04045) ? (rgb.x / 12.92) : Math.Pow((rgb.x + 0.055) / 1.055, 2.4),
				(rgb.y <= 0.04045) ? (rgb.y / 12.92) : Math.Pow((rgb.y + 0.055) / 1.055, 2.4),
				(rgb.z <= 0.04045) ? (rgb.z / 12.92) : Math.Pow((rgb.z + 0.055) / 1.055, 2.4),
				rgb.w);
		}
	}
}
