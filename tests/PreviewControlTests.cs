using System.Drawing;
using System.Windows.Forms;
using ELDENIA.Arena.UI.Editors.Visualization;
using ELDENIA.Arena.UI.Services.Visualization;
using Xunit;

namespace ELDENIA.Visualization.Tests
{
	public class PreviewControlTests
	{
		// P1: the right arrow moves the selection; the ends grey out.
		[Fact]
		public void NavigationButtonsMoveTheSelection()
		{
			Host.Start();
			PreviewImageControl ctrl = new PreviewImageControl();
			ctrl.Init((id, size, view, back, reset) => new ImagePreviewInfo(id, "n" + id, null, "f" + id, null, new[] { "n" + id }, null), false, "1", "2", "3");
			PreviewNavigationControl left = Host.Field<PreviewNavigationControl>(ctrl, "navLeft");
			PreviewNavigationControl right = Host.Field<PreviewNavigationControl>(ctrl, "navRight");
			Assert.False(left.EnabledNavigation);

			Host.Call(ctrl, "navRight_Navigate", right, System.EventArgs.Empty);
			Host.Call(ctrl, "navRight_Navigate", right, System.EventArgs.Empty);

			Assert.Equal(2, ctrl.SelectedItemIndex);
			Assert.False(right.EnabledNavigation);
			Assert.True(left.EnabledNavigation);
			Assert.Equal("n2", left.NavigationTitle);
		}
	}
}
