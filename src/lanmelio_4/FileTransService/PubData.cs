/*
 * Holds static values shared by the transfer services: the server root for stored files, this
 * assembly's directory, and Sp_Convert, which returns the service object that every remote call
 * goes through.
 */
using JsmSoapService;
using JsmSoapService.convertSer;
using System.IO;

namespace FileTransService
{
    public class PubData
    {
        public static string ApplicationRootPath = "";
        public static string ServerPath = @"D:\CloudFiles\";

        static PubData()
        {
            var assembly = typeof(PubData).Assembly;
            ApplicationRootPath = Path.GetDirectoryName(assembly.Location);
        }

        public static convert Sp_Convert
        {
            get
            {
                return JsmSoapService.PubData.ConvertService;
            }
        }
    }
}
