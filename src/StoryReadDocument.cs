using UnityEngine;

/// <summary>
/// One story as read from the server (or from Resources/Config with DataLocation.Local):
/// {"story":{"id":..,"title":..,"lines":[..]}}. Whether a story was read is kept on the device.
/// </summary>
public class StoryReadDocument : Document
{
    const string READ_KEY_FORMAT = "story_read_{0}";

    /// <summary>The story itself; stays empty until a document has been parsed.</summary>
    public Document storyDocument = new Document();

    public StoryReadDocument()
    {
    }

    public override void ParseCore(JSONObject _json)
    {
        storyDocument = doc("story");
    }

    public override string GetEndpoint(PageMessage _pageMessage)
    {
        // For example, id 12 reads "/stories/read/12.json".
        return Setting.getBaseURL() + "/stories/read/" + _pageMessage.data["id"] + ".json";
    }

    public override string GetLocalEndpoint(PageMessage _pageMessage)
    {
        // For example, id 1 gives the path "story1" (Resources/Config/story1).
        return "story" + _pageMessage.data["id"];
    }

    public static bool HasRead(string _id)
    {
        return PlayerPrefs.GetInt(string.Format(READ_KEY_FORMAT, _id), 0) == 1;
    }

    public void FlagRead()
    {
        string _id = storyDocument.s("id");
        // A document that never loaded has no id, and nothing is recorded for it.
        if (_id == string.Empty)
        {
            return;
        }
        PlayerPrefs.SetInt(string.Format(READ_KEY_FORMAT, _id), 1);
        PlayerPrefs.Save();
    }
}
