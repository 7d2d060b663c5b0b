using System;
using System.IO;
using FileTransService;
using Xunit;

namespace FileTransService.Tests
{
    public class FileHashNameTests
    {
        [Fact]
        public void ServerNameAndPathComeFromHashLengthAndExtension()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".bin");
            File.WriteAllText(path, "abc");
            try
            {
                CFileInfo cf = new CFileInfo(path);

                Assert.Equal("900150983cd24fb0d6963f7d28e17f72-3.bin", new FileUploadService().GetFileHashName(cf));
                Assert.Equal(PubData.ServerPath + @"file\90\01\900150983cd24fb0d6963f7d28e17f72-3.bin",
                    FileUploadService.GetFileHashPath(cf.HASH, cf.Length.ToString(), cf.Extension));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
