/// <summary>
/// Reads the xy, face_xy and emotion_xy sub-objects into their own documents and adds actress_name
/// from key, copying key into display_name when that field is empty or absent.
/// </summary>
public class ActressDocument : Document
{
    public Document actressXY;
    public Document faceXY;
    public Document emotionXY;
    public ActressDocument()
    {
    }

    public override void ParseCore(JSONObject _json)
    {
        actressXY = doc("xy");
        faceXY = doc("face_xy");
        emotionXY = doc("emotion_xy");

        AddField("actress_name", s("key"));
        if (s("display_name") == string.Empty)
        {
            AddField("display_name", s("key"));
        }
    }
}
