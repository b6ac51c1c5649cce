using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Abstractions;
using Caliburn.Micro;
using RecordingApp.Core.Configuration;
using RecordingApp.Core.ErrorHandling;
using RecordingApp.Core.Integration.Serialization;
using RecordingApp.Core.Repository.Filesystem;
using RecordingApp.Core.Utilities;
using Xunit;

namespace RecordingApp.Core.Tests
{
    public class SlipTests : IErrorReporter, IDisposable
    {
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "slips-" + Guid.NewGuid())).FullName;
        private FileSystemRecordingRepository repo;

        public Guid ReportError(Exception exception, IDictionary<string, string> additionalData) => throw exception;

        public void Dispose()
        {
            repo?.Close();
            Directory.Delete(dir, true);
        }

        private string SavePhoto()
        {
            repo = new FileSystemRecordingRepository(new EventAggregator(),
                new AppSettings { RecordingsDirectory = dir, PhotosDirectory = Path.Combine(dir, "Photos") }, null, new FileSystem(), this);
            repo.Open();
            repo.CreateRecordingSession();
            using (var bitmap = new Bitmap(64, 48))
                repo.SaveNewPhoto("s1", bitmap, null, new WPFMediaKit.ImageMetadata { CaptureDeviceName = "cam" });
            return Directory.GetFiles(Path.Combine(dir, "Photos", "s1"))[0];
        }

        [Fact]
        public void PhotoCaptureTimeIsWrittenAsUtc()
        {
            SavePhoto();
            var session = new JsonSerializer(new FileSystem()).Deserialize<RecordingSession>(repo.RecordingSessionFilePath);
            Assert.Equal(DateTimeKind.Utc, session.Photos[0].CaptureTime.Kind);
        }
    }
}
