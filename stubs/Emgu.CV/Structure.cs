// Stand-in for Emgu.CV.IColor and the colour types Emgu.CV.Structure.Bgr / Emgu.CV.Structure.Gray.
namespace Emgu.CV
{
    /// <summary>A colour type: tells how many channels an image of that colour has.</summary>
    public interface IColor
    {
        /// <summary>Number of channels.</summary>
        int Dimension { get; }
    }
}

namespace Emgu.CV.Structure
{
    /// <summary>One-channel gray colour.</summary>
    public struct Gray : IColor
    {
        public Gray(double intensity) { Intensity = intensity; }

        /// <summary>Gray level.</summary>
        public double Intensity { get; set; }

        public int Dimension => 1;

        public override string ToString() => "[" + Intensity + "]";
    }

    /// <summary>Three-channel colour stored in blue, green, red order.</summary>
    public struct Bgr : IColor
    {
        public Bgr(double blue, double green, double red) { Blue = blue; Green = green; Red = red; }

        public Bgr(System.Drawing.Color color) : this(color.B, color.G, color.R) { }

        public double Blue { get; set; }
        public double Green { get; set; }
        public double Red { get; set; }

        public int Dimension => 3;

        public override string ToString() => "[" + Blue + "," + Green + "," + Red + "]";
    }
}
