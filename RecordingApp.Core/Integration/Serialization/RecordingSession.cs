/*
 * Root of the session JSON: the session's start and end times, the patient, and the recordings and
 * photos taken. ProductName and Version are constants exposed as public read-only properties, so
 * they are written with every session but never read back from a file.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RecordingApp.Core.Integration.Serialization
{
    [JsonObject(MemberSerialization.OptOut)]
    public class RecordingSession
    {
        /// <summary>
        /// Written out through the Version property so a reader of the JSON can tell which layout
        /// it holds.
        /// </summary>
        private const int VERSION_WIN = 1;

        private const string SDKPRODUCT_WIN = "Velroro Recording Application for Windows";

        public string ProductName { get { return SDKPRODUCT_WIN; } }

        public int Version { get { return VERSION_WIN; } }

        /// <summary>
        /// The JSON keys carry a UTC suffix, but the values are written as set, with no conversion.
        /// </summary>
        [JsonProperty("SessionStartUTC")]
        public DateTime SessionStart { get; set; }

        [JsonProperty("SessionEndUTC")]
        public DateTime SessionEnd { get; set; }

        public string PatientId { get; set; }

        public List<Recording> Recordings { get; set; } = new List<Recording>();

        public List<Photo> Photos { get; set; } = new List<Photo>();

        public void AddPhoto(Photo photo)
        {
            Photos.Add(photo);
        }

        public void RemovePhoto(string fullPath)
        {
            // Matches on the exact path string, and only the first match is removed. When nothing
            // matches, Find returns null and Remove(null) changes nothing.
            Photos.Remove(Photos.Find(p => p.Path == fullPath));
        }

        public void AddRecording(Recording rec)
        {
            Recordings.Add(rec);
        }

        public void RemoveRecording(Guid recordingId)
        {
            // Removes the first recording with this id; an unknown id leaves the list unchanged.
            Recordings.Remove(Recordings.Find(r => r.Id == recordingId));
        }

        //! Find a recording by ID
        public Recording FindRecording(Guid recordingId)
        {
            // Returns null when no recording has this id.
            return Recordings.Find(r => r.Id == recordingId);
        }
    }
}
