/*
 * Defines two navigation directions, Left and Right, as plain enum values.
 */
namespace ELDENIA.Arena.UI.Editors.Visualization
{
    public enum PNC_NavivationDirection
    {
        Left,
        Right
    }
}
