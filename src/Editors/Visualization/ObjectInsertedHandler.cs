/*
 * Declares the callback signature that passes an InsertObjectArgs payload to its handlers.
 */
namespace ELDENIA.Arena.UI.Editors.Visualization
{
    public delegate void ObjectInsertedHandler(object sender, InsertObjectArgs args);
}
