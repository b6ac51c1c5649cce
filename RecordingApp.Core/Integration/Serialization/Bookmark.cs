/*
 * A timestamped marker within a recording; the opt-out setting writes every public property to the
 * session JSON.
 */
using Newtonsoft.Json;

namespace RecordingApp.Core.Integration.Serialization
{
    [JsonObject(MemberSerialization.OptOut)]
    public class Bookmark
    {
        public long Timestamp { get; set; }

        public string Activity { get; set; } //< Display name

        public string Description { get; set; }

        public string Path { get; set; }
    }
}
