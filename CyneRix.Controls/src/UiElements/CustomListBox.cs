/*
 * ListBox whose automation peer is CustomAutomationPeer, so UI Automation reports it with control
 * type Custom.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using CyneRix.Controls.Automation;

namespace CyneRix.Controls.UiElements;

public class CustomListBox : ListBox
{
    protected override AutomationPeer OnCreateAutomationPeer()
    {
        return new CustomAutomationPeer(this);
    }
}
