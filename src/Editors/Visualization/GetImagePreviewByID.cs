/*
 * Declares a lookup callback that returns ImagePreviewInfo for an image ID, given a preview size,
 * camera orientation, background color and a flag to reset the frame to its start position.
 */
using ELDENIA.Arena.UI.Services.Visualization;
using System.Drawing;

namespace ELDENIA.Arena.UI.Editors.Visualization
{
    public delegate ImagePreviewInfo GetImagePreviewByID
        (string imageID, PreviewImageSizeType imageSize, CameraViewType orientation,
        Color backColor, bool resetFrameToStartPosition);
}
