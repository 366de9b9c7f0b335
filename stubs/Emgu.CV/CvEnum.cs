// Stand-in for the Emgu.CV.CvEnum enums RetrType and ChainApproxMethod.
// The numeric values are OpenCV's own RETR_* / CHAIN_APPROX_* constants.
namespace Emgu.CV.CvEnum
{
    /// <summary>Contour retrieval mode for FindContours.</summary>
    public enum RetrType
    {
        /// <summary>Only the outermost contours.</summary>
        External = 0,
        /// <summary>All contours, no hierarchy.</summary>
        List = 1,
        /// <summary>Two-level hierarchy (outer boundaries and holes).</summary>
        Ccomp = 2,
        /// <summary>Full nested hierarchy.</summary>
        Tree = 3,
        /// <summary>Flood-fill based retrieval (32-bit signed input).</summary>
        Floodfill = 4,
    }

    /// <summary>Contour approximation method for FindContours.</summary>
    public enum ChainApproxMethod
    {
        /// <summary>Freeman chain code (not supported by this replacement).</summary>
        ChainCode = 0,
        /// <summary>Every contour point is kept.</summary>
        ChainApproxNone = 1,
        /// <summary>Horizontal, vertical and diagonal runs are reduced to their end points.</summary>
        ChainApproxSimple = 2,
        /// <summary>Teh-Chin L1 approximation.</summary>
        ChainApproxTc89L1 = 3,
        /// <summary>Teh-Chin k-cos approximation.</summary>
        ChainApproxTc89Kcos = 4,
        /// <summary>Link runs (not supported by this replacement).</summary>
        LinkRuns = 5,
    }
}
