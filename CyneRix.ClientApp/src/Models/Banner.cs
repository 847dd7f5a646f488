/*
 * A call-to-action banner of the apps sidebar: its id for telemetry, the action name and the
 * page it opens.
 */
namespace CyneRix.ClientApp.Models;

public class Banner
{
    public string UniqueId { get; set; }

    public string ActionId { get; set; }

    public string Url { get; set; }
}
