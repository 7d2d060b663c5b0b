/*
 * Creates the convert SOAP client on the first read of ConvertService and returns that same
 * instance on every later read, so tests can repoint its Url.
 */
using JsmSoapService.convertSer;

namespace JsmSoapService
{
    public class PubData
    {
        private static convert _convertService;

        public static convert ConvertService
        {
            get
            {
                if (_convertService == null)
                {
                    _convertService = new convert();
                }
                return _convertService;
            }
        }
    }
}
