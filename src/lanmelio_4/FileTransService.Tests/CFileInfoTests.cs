/*
 * Checks the facts CFileInfo reads from a three-byte temp file holding "abc", and the server name
 * and path that FileUploadService builds from them; xUnit makes a new instance per test, so each
 * test gets its own file, which Dispose deletes.
 */
using System;
using System.IO;
using FileTransService;
using Xunit;

namespace FileTransService.Tests
{
    public class CFileInfoTests : IDisposable
    {
        private readonly string _path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");

        public CFileInfoTests()
        {
            File.WriteAllText(_path, "abc");
        }

        public void Dispose()
        {
            File.Delete(_path);
        }

        [Fact]
        public void FileFactsOfAWrittenFile()
        {
            CFileInfo cf = new CFileInfo(_path);

            Assert.Equal(".txt", cf.Extension);
            Assert.Equal(3, cf.Length);
            // The expected HASH is the lowercase hex MD5 digest of "abc".
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", cf.HASH);
            // The change time uses ~ rather than : between hours, minutes and seconds.
            Assert.Equal(File.GetLastWriteTime(_path).ToString("yyyy-MM-dd HH~mm~ss"), cf.StringChangeTime);
        }

        [Fact]
        public void MissingFileHasNoHashAndNoLength()
        {
            // A path that does not exist gives an empty HASH and zero length rather than throwing.
            CFileInfo cf = new CFileInfo(_path + ".missing");

            Assert.Equal("", cf.HASH);
            Assert.Equal(0, cf.Length);
        }

        [Fact]
        public void ServerNameAndPathComeFromHashLengthAndExtension()
        {
            CFileInfo cf = new CFileInfo(_path);

            // The name is hash, dash, length and extension; the path nests it under file\ in
            // folders named by the hash's first and second pairs of hex digits, here 90\01.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72-3.txt", new FileUploadService().GetFileHashName(cf));
            Assert.Equal(PubData.ServerPath + @"file\90\01\900150983cd24fb0d6963f7d28e17f72-3.txt",
                FileUploadService.GetFileHashPath(cf.HASH, cf.Length.ToString(), cf.Extension));
        }
    }
}
