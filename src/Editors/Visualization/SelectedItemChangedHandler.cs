/*
 * Declares the callback signature that passes an ItemSelectedArgs payload to its handlers.
 */
namespace ELDENIA.Arena.UI.Editors.Visualization
{
    public delegate void SelectedItemChangedHandler(object sender, ItemSelectedArgs args);
}
