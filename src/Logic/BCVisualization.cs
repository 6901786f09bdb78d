/*
 * Gives the open visualization document's business object, whose Data casts the base data object
 * to Visualization on each read.
 */
using ELDENIA.ADK.UI.BusinessClasses;
using ELDENIA.Arena3D.Design;

namespace ELDENIA.Arena.Logic
{
	/// <summary>The business object of the open visualization document.</summary>
	public class BCVisualization : BCDocumentRoot
	{
		public BCVisualization(ELDENIA.Arena3D.Design.Visualization data) : base(data) { }

		public new ELDENIA.Arena3D.Design.Visualization Data { get { return (ELDENIA.Arena3D.Design.Visualization)base.Data; } }
	}
}
