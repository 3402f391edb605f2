namespace TalroVel.MiForms.POD {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Web.Services;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="PODInterfaceSoap", Namespace="http://www.vendor.example/Mi-Forms/PODInterface/")]
    internal class PODInterface : System.Web.Services.Protocols.SoapHttpClientProtocol {
        internal PODInterface() {
            this.Url = "http://localhost";
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Mi-Forms/PODInterface/PODEnabled", RequestNamespace="http://www.vendor.example/Mi-Forms/PODInterface/", ResponseNamespace="http://www.vendor.example/Mi-Forms/PODInterface/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool PODEnabled() {
            object[] results = this.Invoke("PODEnabled", new object[0]);
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Mi-Forms/PODInterface/AddNewPatternLicense", RequestNamespace="http://www.vendor.example/Mi-Forms/PODInterface/", ResponseNamespace="http://www.vendor.example/Mi-Forms/PODInterface/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AddNewPatternLicense(string CustomerName, string userName, string encryptedPassword, string oalData) {
            object[] results = this.Invoke("AddNewPatternLicense", new object[] {
                        CustomerName,
                        userName,
                        encryptedPassword,
                        oalData});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Mi-Forms/PODInterface/AllocateNewPatternAndStorePrefill", RequestNamespace="http://www.vendor.example/Mi-Forms/PODInterface/", ResponseNamespace="http://www.vendor.example/Mi-Forms/PODInterface/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PatternAllocation AllocateNewPatternAndStorePrefill(string CustomerName, string userName, string encryptedPassword, string formID, int formRevision, string keyData, PrefillFieldValuePair[] prefillData) {
            object[] results = this.Invoke("AllocateNewPatternAndStorePrefill", new object[] {
                        CustomerName,
                        userName,
                        encryptedPassword,
                        formID,
                        formRevision,
                        keyData,
                        prefillData});
            return ((PatternAllocation)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Mi-Forms/PODInterface/AllocateNewPatternAndStorePrefillForCurrentRevision", RequestNamespace="http://www.vendor.example/Mi-Forms/PODInterface/", ResponseNamespace="http://www.vendor.example/Mi-Forms/PODInterface/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PatternAllocation AllocateNewPatternAndStorePrefillForCurrentRevision(string CustomerName, string userName, string encryptedPassword, string formID, string keyData, PrefillFieldValuePair[] prefillData) {
            object[] results = this.Invoke("AllocateNewPatternAndStorePrefillForCurrentRevision", new object[] {
                        CustomerName,
                        userName,
                        encryptedPassword,
                        formID,
                        keyData,
                        prefillData});
            return ((PatternAllocation)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Mi-Forms/PODInterface/RetrievePatternAllocation", RequestNamespace="http://www.vendor.example/Mi-Forms/PODInterface/", ResponseNamespace="http://www.vendor.example/Mi-Forms/PODInterface/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PatternAllocation RetrievePatternAllocation(string CustomerName, string userName, string encryptedPassword, string keyData) {
            object[] results = this.Invoke("RetrievePatternAllocation", new object[] {
                        CustomerName,
                        userName,
                        encryptedPassword,
                        keyData});
            return ((PatternAllocation)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Mi-Forms/PODInterface/UpdatePrefill", RequestNamespace="http://www.vendor.example/Mi-Forms/PODInterface/", ResponseNamespace="http://www.vendor.example/Mi-Forms/PODInterface/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PatternAllocation UpdatePrefill(string CustomerName, string userName, string encryptedPassword, string keyData, PrefillFieldValuePair[] prefillData) {
            object[] results = this.Invoke("UpdatePrefill", new object[] {
                        CustomerName,
                        userName,
                        encryptedPassword,
                        keyData,
                        prefillData});
            return ((PatternAllocation)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Mi-Forms/PODInterface/GetPrefillDataForPattern", RequestNamespace="http://www.vendor.example/Mi-Forms/PODInterface/", ResponseNamespace="http://www.vendor.example/Mi-Forms/PODInterface/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PrefillData GetPrefillDataForPattern(string CustomerName, string userName, string encryptedPassword, string pattern) {
            object[] results = this.Invoke("GetPrefillDataForPattern", new object[] {
                        CustomerName,
                        userName,
                        encryptedPassword,
                        pattern});
            return ((PrefillData)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Mi-Forms/PODInterface/UploadPadFile", RequestNamespace="http://www.vendor.example/Mi-Forms/PODInterface/", ResponseNamespace="http://www.vendor.example/Mi-Forms/PODInterface/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UploadPadFile(string CustomerName, string userName, string encryptedPassword, PagePatternPair[] patterns, string padData) {
            object[] results = this.Invoke("UploadPadFile", new object[] {
                        CustomerName,
                        userName,
                        encryptedPassword,
                        patterns,
                        padData});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Mi-Forms/PODInterface/ListAllPadFiles", RequestNamespace="http://www.vendor.example/Mi-Forms/PODInterface/", ResponseNamespace="http://www.vendor.example/Mi-Forms/PODInterface/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] ListAllPadFiles(string CustomerName, string userName, string encryptedPassword) {
            object[] results = this.Invoke("ListAllPadFiles", new object[] {
                        CustomerName,
                        userName,
                        encryptedPassword});
            return ((string[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Mi-Forms/PODInterface/DownloadPad", RequestNamespace="http://www.vendor.example/Mi-Forms/PODInterface/", ResponseNamespace="http://www.vendor.example/Mi-Forms/PODInterface/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DownloadPad(string CustomerName, string userName, string encryptedPassword, string padFile) {
            object[] results = this.Invoke("DownloadPad", new object[] {
                        CustomerName,
                        userName,
                        encryptedPassword,
                        padFile});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Mi-Forms/PODInterface/ProcessPGC", RequestNamespace="http://www.vendor.example/Mi-Forms/PODInterface/", ResponseNamespace="http://www.vendor.example/Mi-Forms/PODInterface/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ProcessPGC(string CustomerName, string userName, string encryptedPassword, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] padData) {
            object[] results = this.Invoke("ProcessPGC", new object[] {
                        CustomerName,
                        userName,
                        encryptedPassword,
                        padData});
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Mi-Forms/PODInterface/GetFeatures", RequestNamespace="http://www.vendor.example/Mi-Forms/PODInterface/", ResponseNamespace="http://www.vendor.example/Mi-Forms/PODInterface/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetFeatures(string CustomerName, string userName, string encryptedPassword) {
            object[] results = this.Invoke("GetFeatures", new object[] {
                        CustomerName,
                        userName,
                        encryptedPassword});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Mi-Forms/PODInterface/GetSession", RequestNamespace="http://www.vendor.example/Mi-Forms/PODInterface/", ResponseNamespace="http://www.vendor.example/Mi-Forms/PODInterface/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetSession(string CustomerName, string userName, string encryptedPassword, int sessionID) {
            object[] results = this.Invoke("GetSession", new object[] {
                        CustomerName,
                        userName,
                        encryptedPassword,
                        sessionID});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Mi-Forms/PODInterface/GetSession_Compressed", RequestNamespace="http://www.vendor.example/Mi-Forms/PODInterface/", ResponseNamespace="http://www.vendor.example/Mi-Forms/PODInterface/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public byte[] GetSession_Compressed(string CustomerName, string userName, string encryptedPassword, int sessionID) {
            object[] results = this.Invoke("GetSession_Compressed", new object[] {
                        CustomerName,
                        userName,
                        encryptedPassword,
                        sessionID});
            return ((byte[])(results[0]));
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
