using ELDENIA.ADK.UI.States;
using ELDENIA.Arena.UI.Services.Visualization;

namespace ELDENIA.Arena.UI.States.Visualization
{
	/// <summary>
	/// The camera view the graphic style editors show their states from; a new state is the
	/// default view.
	/// </summary>
	public class StyleClassEditor_View : StateBase
	{
		public StyleClassEditor_View() { }
		public StyleClassEditor_View(CameraViewType value) { Value = value; }

		public CameraViewType Value { get; private set; }
	}
}
