/*
 * Checks two site features on the shared "site" host. The first is the file explorer's
 * per-category settings read from configuration: the upload folder, which extensions may be
 * uploaded and which users may view or upload. The second is advertisements, which are documents
 * whose extra fields come from custom properties declared on their section. Each scenario runs
 * inside host.Run under a user name, with "" for anonymous, after the constructor has made sure
 * the test users exist.
 */
using Cysania.Ads;
using Cysania.Custom;
using Cysania.FileExplorer;
using Cysania.FileSystem;
using Xunit;

[Collection("site")]
public class AdsFilesTests
{
    readonly SiteHost host;
    /// <summary>
    /// xUnit builds a new instance for each test, so Users.Ensure runs anonymously before every
    /// test.
    /// </summary>
    public AdsFilesTests(SiteHost host) { this.host = host; host.Run("", Users.Ensure); }

    [Fact]
    public void FileExplorerSettingsFromConfiguration()
    {
        host.Run("", () =>
        {
            FileManage image = FileExplorerConfiguration.GetConfiguration().FileExplorerCollection["image"];
            Assert.Equal("~/upload/image/", image.FilePath);
            // The extension check here accepts upper case: a.JPG passes while a.aspx is refused.
            Assert.True(image.AuthorizationUpload("a.JPG"));
            Assert.False(image.AuthorizationUpload("a.aspx"));
            Assert.True(image.IsAuthorization("view"));
            Assert.False(image.IsAuthorization("upload"));
            Assert.True(FileExplorerConfiguration.GetConfiguration().FileExplorerCollection["flash"].IsAuthorization("view"));
        });
        // The same "image" entry grants upload to admin but not to ed or anonymous users, so the
        // answer depends on the calling user.
        host.Run("ed", () => Assert.False(FileExplorerConfiguration.GetConfiguration().FileExplorerCollection["image"].IsAuthorization("upload")));
        host.Run("admin", () => Assert.True(FileExplorerConfiguration.GetConfiguration().FileExplorerCollection["image"].IsAuthorization("upload")));
    }

    [Fact]
    public void AdColumnHoldsAdvertisements()
    {
        host.Run("admin", () =>
        {
            CategoryController.CreateDirectory("/a18/top/");
            DocumentCustomPropertyController docs = DocumentCustomPropertyController.Instance();
            // The properties are declared on /a18/, and the ads created below live in its
            // /a18/top/ subcategory.
            docs.AddCustomProperty(new CustomProperty { Name = "NavigateUrl", Path = "/a18/", PropertyType = typeof(string), SerializeAs = CustomSerializeAs.String });
            docs.AddCustomProperty(new CustomProperty { Name = "AdMedia", Path = "/a18/", PropertyType = typeof(string), SerializeAs = CustomSerializeAs.String });
            docs.AddCustomProperty(new CustomProperty { Name = "Impressions", Path = "/a18/", PropertyType = typeof(int), SerializeAs = CustomSerializeAs.String, DefaultValue = "1" });
            docs.AddCustomProperty(new CustomProperty { Name = "AdType", Path = "/a18/", PropertyType = typeof(AdType), SerializeAs = CustomSerializeAs.String, DefaultValue = "Img" });
            Advertisement ad = new Advertisement { Path = "/a18/top/", Name = "ad1", Subject = "广告", Content = "" };
            ad.NavigateUrl = "http://example.com/";
            ad.AdMedia = "/upload/image/a.swf";
            ad.AdType = AdType.Flash;
            ad.Create();
            // ad2 sets no custom values, so it must fall back to the declared defaults.
            new Advertisement { Path = "/a18/top/", Name = "ad2", Subject = "广告", Content = "" }.Create();

            Advertisement[] ads = new AdColumn("/a18/", "top").GetAds();
            Assert.Equal(2, ads.Length);
            // The test does not rely on the order GetAds returns, so the two ads are told apart by
            // name.
            Advertisement flash = ads[0].Name == "ad1" ? ads[0] : ads[1], plain = ads[0] == flash ? ads[1] : ads[0];
            Assert.Equal("http://example.com/", flash.NavigateUrl);
            Assert.Equal(AdType.Flash, flash.AdType);
            // Impressions was never set on ad1, so the 1 here is DefaultValue "1" read as an int.
            Assert.Equal(1, flash.Impressions);
            // AdType.Img comes from DefaultValue "Img" read into the enum.
            Assert.Equal(AdType.Img, plain.AdType);
        });
    }
}
