using System.Text;
using UnityEngine;
using Xunit;

public class CoreTests
{
    [Fact]
    public void DocumentReadsANestedServerAnswerAndTheCacheKeepsIt()
    {
        var answer = new Document("{\"data\":{\"stages\":{\"name\":\"Cave \\\"B\\\"\\n2\",\"level\":12,\"rate\":1.5,"
            + "\"open\":true,\"ended_at\":1797261874123,\"areas\":[{\"id\":1},{\"id\":2,\"boss\":null}]}}}");
        var cache = new GameObject("cache").AddComponent<DataCache>();
        foreach (var kv in answer.docHash("data")) cache.Add(kv.Key, kv.Value);

        var stages = cache.Get("stages");
        Assert.Equal("Cave \"B\"\n2", stages.s("name"));
        Assert.Equal(12, stages.i("level"));
        Assert.Equal(1.5f, stages.f("rate"));
        Assert.True(stages.b("open"));
        Assert.Equal(1797261874123L, stages.l("ended_at"));
        Assert.Equal(new[] { 1, 2 }, stages.docs("areas").ConvertAll(a => a.i("id")));
        Assert.Equal(7, stages.i("missing", 7));
        Assert.Equal("none", stages.docs("areas")[1].s("boss", "none"));
    }

    [Fact]
    public void RequestCipherRoundTripsAsJSONRequesterUsesIt()
    {
        byte[] key = CryptManager.MD5("<REQUEST_KEY>"), iv = CryptManager.MD5("device-uuid");
        var body = "_method=GET&name=" + WWW.EscapeURL("ユーザー&1");
        var sealedBody = CryptManager.Encrypt(key, iv, Encoding.UTF8.GetBytes(body));
        Assert.NotEqual(Encoding.UTF8.GetBytes(body), sealedBody);
        Assert.Equal(body, CryptManager.Decrypt(key, iv, sealedBody));
        Assert.NotEqual(CryptManager.Encrypt("k1", "secret"), CryptManager.Encrypt("k2", "secret"));
    }

    [Fact]
    public void ShowPageReadsItsMessageWithEscapedValuesAndMissingKeys()
    {
        var common = Harness.Home();
        // No base (Home's own prefab by name), no method (Show), and an escaped path holding '&'.
        var page = common.ShowPage("name=Home&additional_require_data_path=" + WWW.EscapeURL("/users/stamp.json?a=1&b=2"));
        Assert.True(Harness.Until(() => common.currentPage == page));
        Assert.IsType<Home>(page);
        Assert.Equal("Show", page.methodMessage);
        Assert.Null(page.pageMessage.Get("base"));
        Assert.Equal("/users/stamp.json?a=1&b=2", WWW.UnEscapeURL(page.pageMessage.Get("additional_require_data_path")));
    }
}
