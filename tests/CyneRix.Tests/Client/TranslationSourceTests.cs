using CyneRix.ClientApp.Localization;
using Xunit;

namespace CyneRix.Tests.Client;

public class TranslationSourceTests
{
    [Fact]
    public void KeyGivesTheResourceTextAndAnUnknownKeyComesBackAsIs()
    {
        TranslationSource.Instance.AddResourceManager(CyneRix.ClientApp.Resources.Common.Common.ResourceManager);

        Assert.Equal("Cancel", TranslationSource.Instance[".Common_Button_Cancel"]);
        Assert.Equal(".Common_No_Such_Key", TranslationSource.Instance[".Common_No_Such_Key"]);
    }
}
