using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BRARERIX.ScrollZoomWindow;
using BRARERIX.Ui.Controls;
using DevComponents.DotNetBar;
using ICCapture.Net;
using ImageSource;
using PropertyDialogDesign;
using Xunit;
using Xunit.Abstractions;
using static ICCapture.Tests.Ui;

[assembly: TestCollectionOrderer("ICCapture.Tests.PropertyDialogTestsFirst", "ICCapture.Tests")]

namespace ICCapture.Tests
{
	/// <summary>
	/// The property dialog and the ribbon property menus, reached from the main window (new MainView(),
	/// as Program starts it) on the simulated cameras. Only the rule test opens the mono camera: the rules
	/// keep the interface they read per serial number, for the whole process.
	/// </summary>
	public class PropertyDialogTests
	{
		[Fact]
		public void DialogSwitchChangesTheDevice()
		{
			OnUiThread(() =>
			{
				var dlg = OpenDialog(Start(ColorCamera));
				var ctrl = View<SwitchControl>(dlg, PropertyID.Exposure, PropertyElementID.Auto);
				bool wanted = !ctrl.Checked;
				ctrl.Checked = wanted;
				Assert.Equal(wanted, Itf<SwitchInterface>(PropertyID.Exposure, PropertyElementID.Auto).Switch);
				// The help text of the element comes from the property description.
				Assert.Equal("Automatic exposure", All(dlg).OfType<Label>().First(l => l.Name == "lblDescHeader").Text);
			});
		}

		[Fact]
		public void RibbonMenuChangesTheDeviceAndTheDialogFollows()
		{
			OnUiThread(() =>
			{
				var form = Start(ColorCamera);
				var dlg = OpenDialog(form);
				var ctrl = View<SwitchControl>(MenuPage(form, "Exposure").PanelContainer, PropertyID.Gain, PropertyElementID.Auto);
				bool wanted = !ctrl.Checked;
				ctrl.Checked = wanted;
				Assert.Equal(wanted, Itf<SwitchInterface>(PropertyID.Gain, PropertyElementID.Auto).Switch);
				Assert.True(WaitFor(() => View<SwitchControl>(dlg, PropertyID.Gain, PropertyElementID.Auto).Checked == wanted));
			});
		}

		[Fact]
		public void CategoryPageChangesTheDevice()
		{
			OnUiThread(() =>
			{
				var form = Start(ColorCamera);
				View<MapCtrl>(MenuPage(form, "Special").PanelContainer, PropertyID.TestPattern, PropertyElementID.Value).Value = "Checkerboard";
				Assert.Equal("Checkerboard", Itf<ListValueInterface>(PropertyID.TestPattern, PropertyElementID.Value).Value);
			});
		}

		[Fact]
		public void FrameCountShowsAndHidesTheLastFrames()
		{
			OnUiThread(() =>
			{
				var dlg = OpenDialog(Start(MonoCamera));
				var count = View<MapCtrl>(dlg, PropertyID.MultiFrameOutputMode, PropertyElementID.FrameCount);
				count.Value = "4 Frames";
				Assert.True(Label(View<Control>(dlg, PropertyID.MultiFrameOutputMode, PropertyElementID.Exposure3)).Visible2);
				count.Value = "2 Frames";
				Assert.False(Label(View<Control>(dlg, PropertyID.MultiFrameOutputMode, PropertyElementID.Exposure3)).Visible2);
				Assert.True(Label(View<Control>(dlg, PropertyID.MultiFrameOutputMode, PropertyElementID.Exposure1)).Visible2);
			});
		}

		[Fact]
		public void DefaultResetsTheDeviceAndTheDialog()
		{
			OnUiThread(() =>
			{
				var form = Start(ColorCamera);
				var focus = Itf<RangeInterface>(PropertyID.Focus, PropertyElementID.Value);
				focus.Value = 100;
				var dlg = OpenDialog(form);
				All(dlg).OfType<Button>().First(b => b.Name == "cmdDefault").PerformClick();
				// Resetting the video format opens the properties again.
				Assert.True(WaitFor(() => Itf<RangeInterface>(PropertyID.Focus, PropertyElementID.Value).Value == 400));
				Assert.Equal(400f, View<RangeCtrl>(dlg, PropertyID.Focus, PropertyElementID.Value).Value);
			});
		}

		[Fact]
		public void DeviceStateComesBackWithTheDevice()
		{
			OnUiThread(() =>
			{
				var form = Start(ColorCamera);
				View<RangeCtrl>(OpenDialog(form), PropertyID.Focus, PropertyElementID.Value).Value = 123;
				form.Close();
				Pump(300);
				// The camera opens with its power-on settings; the saved state brings the focus back.
				Start(ColorCamera);
				Assert.Equal(123, Itf<RangeInterface>(PropertyID.Focus, PropertyElementID.Value).Value);
			});
		}

		#region helpers

		static T Itf<T>(PropertyID id, PropertyElementID element) where T : class, PropertyInterface
		{
			return MainViewModel.Instance.Device.FindInterface<T>(id, element);
		}

		/// <summary>The latest control of the element: the dialog keeps the pages it had before a Default, hidden.</summary>
		static T View<T>(Control parent, PropertyID id, PropertyElementID element) where T : Control
		{
			return All(parent).OfType<T>().Last(c => c.Tag is PropertyInterface itf && itf.Element.Property.ID == id && itf.Element.ID == element);
		}

		static PropertyLabel Label(Control view)
		{
			var table = (TableLayoutPanel)view.Parent;
			return (PropertyLabel)table.GetControlFromPosition(0, table.GetPositionFromControl(view).Row);
		}

		static MenuPropertyPageButton MenuPage(Form form, string name)
		{
			return All(form).OfType<RibbonBar>().First(b => b.Name == "ribbonBarDeviceProperties")
				.Items.OfType<MenuPropertyPageButton>().First(b => b.Name == name);
		}

		static PropertyDialog2 OpenDialog(Form form)
		{
			Click(form, "cmdDeviceProperties");
			PropertyDialog2 dlg = null;
			Assert.True(WaitFor(() => (dlg = Application.OpenForms.OfType<PropertyDialog2>().FirstOrDefault(f => f.Visible)) != null));
			return dlg;
		}

		#endregion
	}

	/// <summary>
	/// The property dialog's rules keep the interface they read per serial number for the whole process
	/// (CompareExpression): its rule test must open the mono camera before any other test does.
	/// </summary>
	public class PropertyDialogTestsFirst : ITestCollectionOrderer
	{
		public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
		{
			return collections.OrderBy(c => c.DisplayName.Contains(nameof(PropertyDialogTests)) ? 0 : 1).ThenBy(c => c.DisplayName);
		}
	}
}
