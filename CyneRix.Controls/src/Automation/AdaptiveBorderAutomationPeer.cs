/*
 * Peer for Border that marks it as a control element of type Custom, so it appears in the control
 * view of the automation tree. Its children come from the base visual-tree walk.
 */
using System.Collections.Generic;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace CyneRix.Controls.Automation;

public class AdaptiveBorderAutomationPeer(Border owner) : FrameworkElementAutomationPeer(owner)
{
	protected override bool IsControlElementCore()
	{
		return true;
	}

	protected override AutomationControlType GetAutomationControlTypeCore()
	{
		return AutomationControlType.Custom;
	}

	protected override List<AutomationPeer> GetChildrenCore()
	{
		return base.GetChildrenCore();
	}
}
