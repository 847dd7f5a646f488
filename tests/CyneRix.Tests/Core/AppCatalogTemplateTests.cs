using CyneRix.Core.Models;
using Xunit;

namespace CyneRix.Tests.Core;

public class AppCatalogTemplateTests
{
    // J34/J36: every new template has its own Id, and the edited copy keeps it, so saving the
    // copy replaces exactly that template.
    [Fact]
    public void TemplatesAreToldApartByIdAndCopiesKeepIt()
    {
        var first = new AppCatalogTemplate { Action = "Export" };
        var second = new AppCatalogTemplate { Action = "Export" };

        Assert.NotEqual(first.Id, second.Id);
        Assert.Equal(first.Id, first.Copy().Id);
    }
}
