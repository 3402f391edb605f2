using System;
using System.Drawing;

namespace TalroVel.MiForms.Client.Utils {
	using Color = System.Drawing.Color;
    /* From Wikipedia:
     * The YPbPr color model used in analog component video and its digital
     * version YCbCr used in digital video are more or less derived from it, and
     * are sometimes called YUV, which is a corruption of the original word.
     * However, the "[UV] subcarrier notation has also been used (albeit
     * confusingly) in YPbPr systems.
     * Some books use the term YUV wrongly for Y'CbCr color space.
     */
    class YUV
    {
        internal byte Y;
        internal byte U;
        internal byte V;

        internal YUV(byte Y, byte U, byte V) {
            this.Y = Y;
            this.U = U;
            this.V = V;
        }

        internal static YUV FromRGB(Color c) {
    	    byte Y =  (byte)(((  66 * c.R + 129 * c.G +  25 * c.B + 128) >> 8) +  16);
            byte U =  (byte)(((-38 * c.R -  74 * c.G + 112 * c.B + 128) >> 8) + 128);
            byte V =  (byte)(((112 * c.R -  94 * c.G -  18 * c.B + 128) >> 8) + 128);
    	    return new YUV(Y, U, V);
        }
    
        
        internal Color RGB {
            get {
                // scale into "normal" ITU-R ranges; i.e. 16-235 for Y and 16-240 for U and V:
                int CalcY = Y - 16;
                int CalcU = U - 128;
                int CalcV = V - 128;
                // Apply the standard YUV --> RGB conversion:
                byte R = (byte)Math.Max(Math.Min((298 * CalcY              + 409 * CalcV + 128) >> 8, 255), 0);
                byte G = (byte)Math.Max(Math.Min((298 * CalcY - 100 * CalcU - 208 * CalcV + 128) >> 8, 255), 0);
                byte B = (byte)Math.Max(Math.Min((298 * CalcY + 516 * CalcU              + 128) >> 8, 255), 0);
                // Produce RGB color out of R, G, and B:
                return Color.FromArgb(R, G, B);
            }
        }
    }
}
