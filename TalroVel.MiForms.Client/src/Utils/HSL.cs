/*
 * Holds a colour as hue, saturation and luminance and converts it both ways. FromRGB takes the
 * values from System.Drawing's GetHue, GetSaturation and GetBrightness. RGB rebuilds each channel
 * from p, q and a hue offset through Channel. Values are neither checked nor clamped when
 * constructed.
 */
using System;
using System.Drawing;

namespace TalroVel.MiForms.Client.Utils {
    using Color = System.Drawing.Color;

    /// <summary>
    /// A colour as hue (degrees, 0 to under 360), saturation and luminance (0 to 1), converted to
    /// and from RGB.
    /// </summary>
    internal class HSL {
        private float _fHue;
        private float _fSaturation;
        private float _fLuminance;

        public HSL(float fHue, float fSaturation, float fLuminance) {
            _fHue = fHue;
            _fSaturation = fSaturation;
            _fLuminance = fLuminance;
        }

        public float Hue { get { return _fHue; } }
        public float Saturation { get { return _fSaturation; } }
        public float Luminance { get { return _fLuminance; } }

        public static HSL FromRGB(Color color) {
            return new HSL(color.GetHue(), color.GetSaturation(), color.GetBrightness());
        }

        public Color RGB {
            get {
                // q and p are the highest and lowest channel levels (p + q = 2L); e.g. L 0.5, S 1
                // gives q 1 and p 0.
                float q = _fLuminance < 0.5f ? _fLuminance * (1f + _fSaturation) : _fLuminance + _fSaturation - _fLuminance * _fSaturation;
                float p = 2f * _fLuminance - q;
                float h = (_fHue % 360f) / 360f;
                // Red is shifted by +1/3 and blue by -1/3; hue 0 gives red t 1/3 (255), green t 0
                // (0), blue t 2/3 (0).
                return Color.FromArgb(Channel(p, q, h + 1f / 3f), Channel(p, q, h), Channel(p, q, h - 1f / 3f));
            }
        }

        private static int Channel(float p, float q, float t) {
            // One wrap is enough for offsets between -1/3 and 4/3.
            if (t < 0f) t += 1f;
            if (t > 1f) t -= 1f;
            float v;
            if (t < 1f / 6f) v = p + (q - p) * 6f * t;
            else if (t < 0.5f) v = q;
            else if (t < 2f / 3f) v = p + (q - p) * (2f / 3f - t) * 6f;
            else v = p;
            // Clamped to 0 to 255 for saturation or luminance outside 0 to 1.
            return Math.Max(0, Math.Min(255, (int)Math.Round(v * 255f)));
        }
    }
}
