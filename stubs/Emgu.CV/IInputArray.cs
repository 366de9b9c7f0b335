// Stand-in for Emgu.CV's array marker interfaces (IInputArray, IOutputArray, IInputOutputArray).
// In this replacement they carry no members: CvInvoke recognises the concrete types
// (Image<,>, VectorOfPoint, VectorOfVectorOfPoint) and hands their data to OpenCvSharp.
namespace Emgu.CV
{
    /// <summary>Something that can be read by a CvInvoke function.</summary>
    public interface IInputArray { }

    /// <summary>Something a CvInvoke function can write its result to.</summary>
    public interface IOutputArray { }

    /// <summary>Something a CvInvoke function can both read and write.</summary>
    public interface IInputOutputArray : IInputArray, IOutputArray { }

    /// <summary>Implemented by Image&lt;,&gt;: gives CvInvoke access to the OpenCvSharp Mat behind it.</summary>
    internal interface IMatHolder
    {
        OpenCvSharp.Mat Mat { get; }

        /// <summary>Stores a result computed by OpenCV in this array.</summary>
        void Assign(OpenCvSharp.Mat result);
    }
}
