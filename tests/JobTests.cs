using System;
using System.IO;
using TrackOptimizer;
using TrackOptimizer.Exceptions;
using Xunit;

namespace Tests
{
    public class JobTests
    {
        [Fact]
        public void CardMountsItsFolderAndIsNotDetectedWithoutOne()
        {
            string card = Card.New();
            SDCard sd = new SDCard();
            sd.MountCard();
            Assert.Equal(Path.GetFullPath(card), sd.RootDirectory);
            sd.UnmountCard();
            sd.Dispose();

            Environment.SetEnvironmentVariable("SDCARD", Path.Combine(card, "missing"));
            SDCardException e = Assert.Throws<SDCardException>(() => new SDCard());
            Assert.Equal("SD card not detected", e.Message);
        }
    }
}
