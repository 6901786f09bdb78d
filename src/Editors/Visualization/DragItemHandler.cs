/*
 * Declares the callback signature for drag events that carry a DragItemArgs payload.
 */
namespace ELDENIA.Arena.UI.Editors.Visualization
{
    public delegate void DragItemHandler(object sender, DragItemArgs args);
}
