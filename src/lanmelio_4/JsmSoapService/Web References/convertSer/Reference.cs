#pragma warning disable 1591

namespace JsmSoapService.convertSer {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Web.Services.Description;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="convertSoap", Namespace="http://tempuri.org/")]
    public partial class convert : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public convert() {
            this.Url = global::JsmSoapService.Properties.Settings.Default.JsmSoapService_convertSer_convert;
        }
        
        [SoapDocumentMethodAttribute("http://tempuri.org/HelloWorld", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public string HelloWorld() {
            object[] results = this.Invoke("HelloWorld", new object[0]);
            return ((string)(results[0]));
        }
        
        [SoapDocumentMethodAttribute("http://tempuri.org/isFile", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public bool isFile(string path) {
            object[] results = this.Invoke("isFile", new object[] {
                        path});
            return ((bool)(results[0]));
        }
        
        [SoapDocumentMethodAttribute("http://tempuri.org/GetFileLength", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public long GetFileLength(string path) {
            object[] results = this.Invoke("GetFileLength", new object[] {
                        path});
            return ((long)(results[0]));
        }
        
        [SoapDocumentMethodAttribute("http://tempuri.org/ReceiveString", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void ReceiveString(string data, int index, string path) {
            this.Invoke("ReceiveString", new object[] {
                        data,
                        index,
                        path});
        }
        
        [SoapDocumentMethodAttribute("http://tempuri.org/downfile", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public string downfile(string path, int length, int index, int size) {
            object[] results = this.Invoke("downfile", new object[] {
                        path,
                        length,
                        index,
                        size});
            return ((string)(results[0]));
        }
    }
}

#pragma warning restore 1591
