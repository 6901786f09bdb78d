/*
 * Declares the callback signature that passes a SegmentedNameSelectedArgs payload to its handlers.
 */
namespace ELDENIA.Arena.UI.Editors.Visualization
{
    public delegate void SelectedNameChangedHandler(object sender, SegmentedNameSelectedArgs args);
}
