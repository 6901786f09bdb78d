using ELDENIA.Arena.UI.Visualization.StreamConversions;
using System.Drawing;
using ELDENIA.Arena3D.Design;

namespace ELDENIA.Arena.UI.Visualization
{
    /// <summary>
    /// Renders a stream object into an image of width by height pixels at the given frame, scale,
    /// camera and background; showCross toggles a cross overlay.
    /// </summary>
    public delegate Image CreatePreviewImageCommand
       (CStreamObject resStream,
       Vector position, Vector rotation,
       int width, int height, int animationFrame,
       double  scale,
       EnumSMCameraPosition camera,
       Color backColor, bool showCross);
}
