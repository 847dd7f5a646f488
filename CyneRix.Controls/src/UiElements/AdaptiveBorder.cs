/*
 * Border that gives UI Automation an AdaptiveBorderAutomationPeer, so assistive tools see it as a
 * custom control element.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using CyneRix.Controls.Automation;

namespace CyneRix.Controls.UiElements;

public class AdaptiveBorder : Border
{
	protected override AutomationPeer OnCreateAutomationPeer()
	{
		return new AdaptiveBorderAutomationPeer(this);
	}
}
