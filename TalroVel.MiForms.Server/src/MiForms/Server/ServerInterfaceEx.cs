namespace TalroVel.MiForms.Server {
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ServerInterfaceExSoap", Namespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/")]
    public class ServerInterfaceEx : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public ServerInterfaceEx() {
            this.Url = "http://localhost/";
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/VerifyServer", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse VerifyServer(ServerCredentials serverCredentials) {
            object[] results = this.Invoke("VerifyServer", new object[] {
                        serverCredentials});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/VerifyLogin", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse VerifyLogin(ServerCredentials serverCredentials) {
            object[] results = this.Invoke("VerifyLogin", new object[] {
                        serverCredentials});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/IsAdmin", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse IsAdmin(ServerCredentials serverCredentials) {
            object[] results = this.Invoke("IsAdmin", new object[] {
                        serverCredentials});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/GetGroupsForUser", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse GetGroupsForUser(ServerCredentials serverCredentials) {
            object[] results = this.Invoke("GetGroupsForUser", new object[] {
                        serverCredentials});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/GetGroupsForAUser", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse GetGroupsForAUser(ServerCredentials serverCredentials, string userName) {
            object[] results = this.Invoke("GetGroupsForAUser", new object[] {
                        serverCredentials,
                        userName});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/GetUsersInGroup", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse GetUsersInGroup(ServerCredentials serverCredentials, string groupName) {
            object[] results = this.Invoke("GetUsersInGroup", new object[] {
                        serverCredentials,
                        groupName});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/GetUserDemographicFields", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse GetUserDemographicFields(ServerCredentials serverCredentials) {
            object[] results = this.Invoke("GetUserDemographicFields", new object[] {
                        serverCredentials});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/GetGroupDemographicFields", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse GetGroupDemographicFields(ServerCredentials serverCredentials) {
            object[] results = this.Invoke("GetGroupDemographicFields", new object[] {
                        serverCredentials});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/AddUser", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse AddUser(ServerCredentials serverCredentials, string newUserName, string newUserEncryptedPassword, string newUserFirstName, string newUserMiddleName, string newUserLastName, DemographicField[] newUserDemographics, string[] newUserGroups) {
            object[] results = this.Invoke("AddUser", new object[] {
                        serverCredentials,
                        newUserName,
                        newUserEncryptedPassword,
                        newUserFirstName,
                        newUserMiddleName,
                        newUserLastName,
                        newUserDemographics,
                        newUserGroups});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/AddGroup", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse AddGroup(ServerCredentials serverCredentials, string groupName, DemographicField[] groupDemographics, string[] privilegeList, string[] userList, string[] templateList) {
            object[] results = this.Invoke("AddGroup", new object[] {
                        serverCredentials,
                        groupName,
                        groupDemographics,
                        privilegeList,
                        userList,
                        templateList});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/UploadFormTemplate", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse UploadFormTemplate(ServerCredentials serverCredentials, string formTemplateXML) {
            object[] results = this.Invoke("UploadFormTemplate", new object[] {
                        serverCredentials,
                        formTemplateXML});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/GetFormTemplatesForUser", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse GetFormTemplatesForUser(ServerCredentials serverCredentials) {
            object[] results = this.Invoke("GetFormTemplatesForUser", new object[] {
                        serverCredentials});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/GetFormTemplateRevisionDescription", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse GetFormTemplateRevisionDescription(ServerCredentials serverCredentials, string formID, int revision) {
            object[] results = this.Invoke("GetFormTemplateRevisionDescription", new object[] {
                        serverCredentials,
                        formID,
                        revision});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/GetFormTemplateRevisionSize", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse GetFormTemplateRevisionSize(ServerCredentials serverCredentials, string formID, int revision) {
            object[] results = this.Invoke("GetFormTemplateRevisionSize", new object[] {
                        serverCredentials,
                        formID,
                        revision});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/GetFormTemplateRevision", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse GetFormTemplateRevision(ServerCredentials serverCredentials, string formID, int revision) {
            object[] results = this.Invoke("GetFormTemplateRevision", new object[] {
                        serverCredentials,
                        formID,
                        revision});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/GetFormTemplateRevision_Compressed", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse GetFormTemplateRevision_Compressed(ServerCredentials serverCredentials, string formID, int revision) {
            object[] results = this.Invoke("GetFormTemplateRevision_Compressed", new object[] {
                        serverCredentials,
                        formID,
                        revision});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/GetRelatedFile", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse GetRelatedFile(ServerCredentials serverCredentials, int relatedFileID) {
            object[] results = this.Invoke("GetRelatedFile", new object[] {
                        serverCredentials,
                        relatedFileID});
            return ((ServerResponse)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/GetRelatedFile_Compressed", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse GetRelatedFile_Compressed(ServerCredentials serverCredentials, int relatedFileID) {
            object[] results = this.Invoke("GetRelatedFile_Compressed", new object[] {
                        serverCredentials,
                        relatedFileID});
            return ((ServerResponse)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/GetFormTemplateRevisionPiece", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse GetFormTemplateRevisionPiece(ServerCredentials serverCredentials, string formID, int revision, int startPos, int length) {
            object[] results = this.Invoke("GetFormTemplateRevisionPiece", new object[] {
                        serverCredentials,
                        formID,
                        revision,
                        startPos,
                        length});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/GetFormTemplateRevisionPiece_Compressed", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse GetFormTemplateRevisionPiece_Compressed(ServerCredentials serverCredentials, string formID, int revision, int startPos, int length) {
            object[] results = this.Invoke("GetFormTemplateRevisionPiece_Compressed", new object[] {
                        serverCredentials,
                        formID,
                        revision,
                        startPos,
                        length});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/GetFormTemplatePageBackgroundImage", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse GetFormTemplatePageBackgroundImage(ServerCredentials serverCredentials, string formID, int revision, int page, double resolution) {
            object[] results = this.Invoke("GetFormTemplatePageBackgroundImage", new object[] {
                        serverCredentials,
                        formID,
                        revision,
                        page,
                        resolution});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/GetFormTemplatePageBackgroundImage_Compressed", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse GetFormTemplatePageBackgroundImage_Compressed(ServerCredentials serverCredentials, string formID, int revision, int page, double resolution) {
            object[] results = this.Invoke("GetFormTemplatePageBackgroundImage_Compressed", new object[] {
                        serverCredentials,
                        formID,
                        revision,
                        page,
                        resolution});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/UploadSession", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse UploadSession(ServerCredentials serverCredentials, string sessionXML) {
            object[] results = this.Invoke("UploadSession", new object[] {
                        serverCredentials,
                        sessionXML});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/UploadSession_Compressed", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse UploadSession_Compressed(ServerCredentials serverCredentials, byte[] sessionData) {
            object[] results = this.Invoke("UploadSession_Compressed", new object[] {
                        serverCredentials,
                        sessionData});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/GetActiveSessionsForUser", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse GetActiveSessionsForUser(ServerCredentials serverCredentials) {
            object[] results = this.Invoke("GetActiveSessionsForUser", new object[] {
                        serverCredentials});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/LockSession", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse LockSession(ServerCredentials serverCredentials, string sessionID) {
            object[] results = this.Invoke("LockSession", new object[] {
                        serverCredentials,
                        sessionID});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/UnlockSession", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse UnlockSession(ServerCredentials serverCredentials, string sessionID) {
            object[] results = this.Invoke("UnlockSession", new object[] {
                        serverCredentials,
                        sessionID});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/GetSessionThumbnails", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse GetSessionThumbnails(ServerCredentials serverCredentials, string[] sessionIDS, int page) {
            object[] results = this.Invoke("GetSessionThumbnails", new object[] {
                        serverCredentials,
                        sessionIDS,
                        page});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/GetSessionThumbnail", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse GetSessionThumbnail(ServerCredentials serverCredentials, string sessionID, int page) {
            object[] results = this.Invoke("GetSessionThumbnail", new object[] {
                        serverCredentials,
                        sessionID,
                        page});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/GetSessionSize", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse GetSessionSize(ServerCredentials serverCredentials, string sessionID) {
            object[] results = this.Invoke("GetSessionSize", new object[] {
                        serverCredentials,
                        sessionID});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/GetSession", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse GetSession(ServerCredentials serverCredentials, string sessionID) {
            object[] results = this.Invoke("GetSession", new object[] {
                        serverCredentials,
                        sessionID});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/GetSession_Compressed", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse GetSession_Compressed(ServerCredentials serverCredentials, string sessionID) {
            object[] results = this.Invoke("GetSession_Compressed", new object[] {
                        serverCredentials,
                        sessionID});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/GetSessionPiece", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse GetSessionPiece(ServerCredentials serverCredentials, string sessionID, int startPos, int length) {
            object[] results = this.Invoke("GetSessionPiece", new object[] {
                        serverCredentials,
                        sessionID,
                        startPos,
                        length});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/GetSessionPiece_Compressed", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse GetSessionPiece_Compressed(ServerCredentials serverCredentials, string sessionID, int startPos, int length) {
            object[] results = this.Invoke("GetSessionPiece_Compressed", new object[] {
                        serverCredentials,
                        sessionID,
                        startPos,
                        length});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/GetUsers", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse GetUsers(ServerCredentials serverCredentials) {
            object[] results = this.Invoke("GetUsers", new object[] {
                        serverCredentials});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/GetGroups", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse GetGroups(ServerCredentials serverCredentials) {
            object[] results = this.Invoke("GetGroups", new object[] {
                        serverCredentials});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/AllowPasswordChanges", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse AllowPasswordChanges(ServerCredentials serverCredentials) {
            object[] results = this.Invoke("AllowPasswordChanges", new object[] {
                        serverCredentials});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/ChangePassword", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse ChangePassword(ServerCredentials serverCredentials, string newEncryptedPassword) {
            object[] results = this.Invoke("ChangePassword", new object[] {
                        serverCredentials,
                        newEncryptedPassword});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/LicenseUpdate_Supported", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse LicenseUpdate_Supported(ServerCredentials serverCredentials) {
            object[] results = this.Invoke("LicenseUpdate_Supported", new object[] {
                        serverCredentials});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/LicenseUpdate_Expiration", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse LicenseUpdate_Expiration(ServerCredentials serverCredentials) {
            object[] results = this.Invoke("LicenseUpdate_Expiration", new object[] {
                        serverCredentials});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/LicenseUpdate_GetLicense", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse LicenseUpdate_GetLicense(ServerCredentials serverCredentials) {
            object[] results = this.Invoke("LicenseUpdate_GetLicense", new object[] {
                        serverCredentials});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/ClientUpdate_Supported", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse ClientUpdate_Supported(ServerCredentials serverCredentials) {
            object[] results = this.Invoke("ClientUpdate_Supported", new object[] {
                        serverCredentials});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/ClientUpdate_Version", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse ClientUpdate_Version(ServerCredentials serverCredentials) {
            object[] results = this.Invoke("ClientUpdate_Version", new object[] {
                        serverCredentials});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/ClientUpdate_GetClientURL", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse ClientUpdate_GetClientURL(ServerCredentials serverCredentials) {
            object[] results = this.Invoke("ClientUpdate_GetClientURL", new object[] {
                        serverCredentials});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/GetFeatures", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse GetFeatures(ServerCredentials serverCredentials) {
            object[] results = this.Invoke("GetFeatures", new object[] {
                        serverCredentials});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/CheckConnection", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse CheckConnection(ServerCredentials serverCredentials, byte[] inData) {
            object[] results = this.Invoke("CheckConnection", new object[] {
                        serverCredentials,
                        inData});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/ChangeSessionQueue", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse ChangeSessionQueue(ServerCredentials serverCredentials, string externalSessionID, string strNewQueue, string details) {
            object[] results = this.Invoke("ChangeSessionQueue", new object[] {
                        serverCredentials,
                        externalSessionID,
                        strNewQueue,
                        details});
            return ((ServerResponse)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/ConfirmUploadedSession", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse ConfirmUploadedSession(ServerCredentials serverCredentials, string serverSessionID) {
            object[] results = this.Invoke("ConfirmUploadedSession", new object[] {
                        serverCredentials,
                        serverSessionID});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/AgentConfig_Date", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse AgentConfig_Date(ServerCredentials serverCredentials) {
            object[] results = this.Invoke("AgentConfig_Date", new object[] {
                        serverCredentials});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/AgentConfig_Get", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse AgentConfig_Get(ServerCredentials serverCredentials) {
            object[] results = this.Invoke("AgentConfig_Get", new object[] {
                        serverCredentials});
            return ((ServerResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.formsvendor.example/FormsServer/ServerInterfaceEx/ProcessMFL", RequestNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", ResponseNamespace="http://www.formsvendor.example/FormsServer/ServerInterfaceEx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerResponse ProcessMFL(ServerCredentials serverCredentials, string mflData) {
            object[] results = this.Invoke("ProcessMFL", new object[] {
                        serverCredentials,
                        mflData});
            return ((ServerResponse)(results[0]));
        }
        
        private static bool IsLocalFileSystemWebService(string url) {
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
