/*
 * Defines a contract for updating a parent list from a selected item's string.
 */
namespace ELDENIA.Arena.UI.ToolWindows.Visualization
{
    public interface IThumbnailsNavigationParentList
    {
        void UpdateParentList(string selectedItem);
    }
}
