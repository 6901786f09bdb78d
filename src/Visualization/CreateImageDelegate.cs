using ELDENIA.Arena.UI.Visualization.StreamConversions;
using System.Drawing;
using ELDENIA.Arena3D.Design;
using ELDENIA.Arena.UI.Services.Visualization;

namespace ELDENIA.Arena.UI.Visualization
{
    /// <summary>
    /// Renders a stream object into an image of width by height pixels at the given frame, scale,
    /// camera and background; isTransparentBackground asks for a transparent background.
    /// </summary>
    public delegate Image CreatePreviewImageCommand
       (CStreamObject resStream,
       Vector position, Vector rotation,
       int width, int height, int animationFrame,
       double  scale,
       CameraViewType camera,
       Color backColor, bool isTransparentBackground);
}
