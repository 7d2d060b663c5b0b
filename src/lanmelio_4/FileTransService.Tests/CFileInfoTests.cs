using System;
using System.IO;
using FileTransService;
using Xunit;

namespace FileTransService.Tests
{
    public class CFileInfoTests
    {
        [Fact]
        public void FileFactsOfAWrittenFile()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(path, "abc");
            try
            {
                CFileInfo cf = new CFileInfo(path);

                Assert.Equal(".txt", cf.Extension);
                Assert.Equal(3, cf.Length);
                Assert.Equal("900150983cd24fb0d6963f7d28e17f72", cf.HASH);
                Assert.Equal(File.GetLastWriteTime(path).ToString("yyyy-MM-dd HH~mm~ss"), cf.StringChangeTime);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void MissingFileHasNoHashAndNoLength()
        {
            CFileInfo cf = new CFileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt"));

            Assert.Equal("", cf.HASH);
            Assert.Equal(0, cf.Length);
        }
    }
}
