namespace TalroVel.MiForms.POD {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="PODInterfaceSoap", Namespace="http://www.vendor.example/Forms/PODInterfaceEx/")]
    internal class PODInterfaceEx : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        internal PODInterfaceEx() {
            this.Url = "http://localhost";
        }

        new public string Url {
            get {
                return base.Url;
            }
            set {
                base.Url = value;
            }
        }

        new public bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Forms/PODInterfaceEx/GetPatternQueueXML", RequestNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", ResponseNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PODServerResponse GetPatternQueueXML(TalroVel.MiForms.Server.ServerCredentials serverCredentials) {
            object[] results = this.Invoke("GetPatternQueueXML", new object[] {
                        serverCredentials});
            return ((PODServerResponse)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Forms/PODInterfaceEx/IsSessionLeading", RequestNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", ResponseNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PODServerResponse IsSessionLeading(string anotoResplitFile, TalroVel.MiForms.Server.ServerCredentials serverCredentials) {
            object[] results = this.Invoke("IsSessionLeading", new object[] {
                        anotoResplitFile,
                        serverCredentials});
            return ((PODServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Forms/PODInterfaceEx/RemoveDocksOnSession", RequestNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", ResponseNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PODServerResponse RemoveDocksOnSession(string anotoResplitFile, TalroVel.MiForms.Server.ServerCredentials serverCredentials) {
            object[] results = this.Invoke("RemoveDocksOnSession", new object[] {
                        anotoResplitFile,
                        serverCredentials});
            return ((PODServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Forms/PODInterfaceEx/GetPreviousSessionID", RequestNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", ResponseNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PODServerResponse GetPreviousSessionID(string anotoResplitFile, TalroVel.MiForms.Server.ServerCredentials serverCredentials) {
            object[] results = this.Invoke("GetPreviousSessionID", new object[] {
                        anotoResplitFile,
                        serverCredentials});
            return ((PODServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Forms/PODInterfaceEx/AddNewDocking", RequestNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", ResponseNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PODServerResponse AddNewDocking(TalroVel.MiForms.Server.ServerCredentials serverCredentials, System.Collections.Generic.List<string> patternList, string penID, string machineName, string anotoInkFile) {
            object[] results = this.Invoke("AddNewDocking", new object[] {
                        serverCredentials,
                        patternList,
                        penID,
                        machineName,
                        anotoInkFile});
            return ((PODServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Forms/PODInterfaceEx/GetAnotoInkFileNameByDock", RequestNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", ResponseNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PODServerResponse GetAnotoInkFileNameByDock(TalroVel.MiForms.Server.ServerCredentials serverCredentials, string dockingName) {
            object[] results = this.Invoke("GetAnotoInkFileNameByDock", new object[] {
                        serverCredentials,
                        dockingName});
            return ((PODServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Forms/PODInterfaceEx/PODEnabled", RequestNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", ResponseNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PODServerResponse PODEnabled() {
            object[] results = this.Invoke("PODEnabled", new object[0]);
            return ((PODServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Forms/PODInterfaceEx/AddNewPatternLicense", RequestNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", ResponseNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PODServerResponse AddNewPatternLicense(TalroVel.MiForms.Server.ServerCredentials serverCredentials, string oalData) {
            object[] results = this.Invoke("AddNewPatternLicense", new object[] {
                        serverCredentials,
                        oalData});
            return ((PODServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Forms/PODInterfaceEx/AllocateNewPatternAndStorePrefill", RequestNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", ResponseNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PODServerResponse AllocateNewPatternAndStorePrefill(TalroVel.MiForms.Server.ServerCredentials serverCredentials, string formID, int formRevision, string keyData, PrefillFieldValuePair[] prefillData) {
            object[] results = this.Invoke("AllocateNewPatternAndStorePrefill", new object[] {
                        serverCredentials,
                        formID,
                        formRevision,
                        keyData,
                        prefillData});
            return ((PODServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Forms/PODInterfaceEx/AllocateNewPatternAndStorePrefillForCurrentRevision", RequestNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", ResponseNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PODServerResponse AllocateNewPatternAndStorePrefillForCurrentRevision(TalroVel.MiForms.Server.ServerCredentials serverCredentials, string formID, string keyData, PrefillFieldValuePair[] prefillData) {
            object[] results = this.Invoke("AllocateNewPatternAndStorePrefillForCurrentRevision", new object[] {
                        serverCredentials,
                        formID,
                        keyData,
                        prefillData});
            return ((PODServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Forms/PODInterfaceEx/RetrievePatternAllocation", RequestNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", ResponseNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PODServerResponse RetrievePatternAllocation(TalroVel.MiForms.Server.ServerCredentials serverCredentials, string keyData) {
            object[] results = this.Invoke("RetrievePatternAllocation", new object[] {
                        serverCredentials,
                        keyData});
            return ((PODServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Forms/PODInterfaceEx/UpdatePrefill", RequestNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", ResponseNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PODServerResponse UpdatePrefill(TalroVel.MiForms.Server.ServerCredentials serverCredentials, string keyData, PrefillFieldValuePair[] prefillData) {
            object[] results = this.Invoke("UpdatePrefill", new object[] {
                        serverCredentials,
                        keyData,
                        prefillData});
            return ((PODServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Forms/PODInterfaceEx/GetPrefillDataForPattern", RequestNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", ResponseNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PODServerResponse GetPrefillDataForPattern(TalroVel.MiForms.Server.ServerCredentials serverCredentials, string pattern) {
            object[] results = this.Invoke("GetPrefillDataForPattern", new object[] {
                        serverCredentials,
                        pattern});
            return ((PODServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Forms/PODInterfaceEx/UploadPadFile", RequestNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", ResponseNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PODServerResponse UploadPadFile(TalroVel.MiForms.Server.ServerCredentials serverCredentials, PagePatternPair[] patterns, string padData) {
            object[] results = this.Invoke("UploadPadFile", new object[] {
                        serverCredentials,
                        patterns,
                        padData});
            return ((PODServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Forms/PODInterfaceEx/ListAllPadFiles", RequestNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", ResponseNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PODServerResponse ListAllPadFiles(TalroVel.MiForms.Server.ServerCredentials serverCredentials) {
            object[] results = this.Invoke("ListAllPadFiles", new object[] {
                        serverCredentials});
            return ((PODServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Forms/PODInterfaceEx/DownloadPad", RequestNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", ResponseNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PODServerResponse DownloadPad(TalroVel.MiForms.Server.ServerCredentials serverCredentials, string padFile) {
            object[] results = this.Invoke("DownloadPad", new object[] {
                        serverCredentials,
                        padFile});
            return ((PODServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Forms/PODInterfaceEx/ProcessPGC", RequestNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", ResponseNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PODServerResponse ProcessPGC(TalroVel.MiForms.Server.ServerCredentials serverCredentials, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] padData) {
            object[] results = this.Invoke("ProcessPGC", new object[] {
                        serverCredentials,
                        padData});
            return ((PODServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Forms/PODInterfaceEx/GetFeatures", RequestNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", ResponseNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PODServerResponse GetFeatures(TalroVel.MiForms.Server.ServerCredentials serverCredentials) {
            object[] results = this.Invoke("GetFeatures", new object[] {
                        serverCredentials});
            return ((PODServerResponse)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Forms/PODInterfaceEx/GetSession", RequestNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", ResponseNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PODServerResponse GetSession(TalroVel.MiForms.Server.ServerCredentials serverCredentials, int sessionID) {
            object[] results = this.Invoke("GetSession", new object[] {
                        serverCredentials,
                        sessionID});
            return ((PODServerResponse)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/Forms/PODInterfaceEx/GetSession_Compressed", RequestNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", ResponseNamespace="http://www.vendor.example/Forms/PODInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PODServerResponse GetSession_Compressed(TalroVel.MiForms.Server.ServerCredentials serverCredentials, int sessionID) {
            object[] results = this.Invoke("GetSession_Compressed", new object[] {
                        serverCredentials,
                        sessionID});
            return ((PODServerResponse)(results[0]));
        }

        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }

        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}
