/*
 * Shared peer for the list, grid, tab and items controls. It reports Custom as the control type
 * and takes its name and children from the FrameworkElementAutomationPeer defaults.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;

namespace CyneRix.Controls.Automation;

public class CustomAutomationPeer(FrameworkElement owner) : FrameworkElementAutomationPeer(owner)
{
    protected override string GetNameCore()
    {
        return base.GetNameCore();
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
