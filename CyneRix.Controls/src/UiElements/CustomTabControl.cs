/*
 * TabControl that gives UI Automation a CustomAutomationPeer, so it is reported with control type
 * Custom.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using CyneRix.Controls.Automation;

namespace CyneRix.Controls.UiElements;

public class CustomTabControl : TabControl
{
    protected override AutomationPeer OnCreateAutomationPeer()
    {
        return new CustomAutomationPeer(this);
    }
}
