/*
 * Window sized to its content and centered on its owner, which can blur itself while something
 * else is shown over it. On first load it clears any fixed Width and Height on its content, so
 * SizeToContent follows the content's natural size. ShowOverlay and HideOverlay add and remove a
 * 5-pixel blur.
 */
using System.Windows;
using System.Windows.Media.Effects;

namespace CyneRix.Controls.Dialogs;

public partial class ModalWindow : IBackgroundWindow
{
	public ModalWindow()
	{
		InitializeComponent();

		Loaded += OnLoaded;
	}

	private void OnLoaded(object sender, RoutedEventArgs e)
	{
		var fullSizedContent = Content as FrameworkElement;

		if (fullSizedContent != null)
		{
			fullSizedContent.Width = double.NaN;
			fullSizedContent.Height = double.NaN;
		}

		// Unsubscribing makes the size reset run only on the first load.
		Loaded -= OnLoaded;
	}

	public void ShowOverlay()
	{
		Effect = new BlurEffect()
		{
			RenderingBias = RenderingBias.Performance,
			Radius = 5
		};
	}

	public void HideOverlay()
	{
		Effect = null;
	}
}
