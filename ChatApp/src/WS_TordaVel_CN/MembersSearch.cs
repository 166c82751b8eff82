#pragma warning disable 1591

namespace ChatApp.WS_TordaVel_CN {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.5420")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="MembersSearchBinding", Namespace="http://www1.ralvirel.com/soap/MembersSearch")]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(contactData))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(ccAccountData))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(member))]
    public class MembersSearch : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback ShowContactImporterOperationCompleted;
        
        private System.Threading.SendOrPostCallback PostInquiryOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateContactImporterOperationCompleted;
        
        private System.Threading.SendOrPostCallback getCCAccountsOperationCompleted;
        
        private System.Threading.SendOrPostCallback StoreOsVersionInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback ReportErrorOperationCompleted;
        
        private System.Threading.SendOrPostCallback ContactImporterStatusOperationCompleted;
        
        private System.Threading.SendOrPostCallback searchByUserNameOperationCompleted;
        
        private System.Threading.SendOrPostCallback searchByNameOperationCompleted;
        
        private System.Threading.SendOrPostCallback searchByCompanyOperationCompleted;
        
        private System.Threading.SendOrPostCallback SearchByProductKeywordOperationCompleted;
        
        private System.Threading.SendOrPostCallback SearchBuyerByProductOperationCompleted;
        
        private System.Threading.SendOrPostCallback getUserIdOperationCompleted;
        
        private System.Threading.SendOrPostCallback sendErrorsOperationCompleted;
        
        private System.Threading.SendOrPostCallback sendinvitemailOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetInitializationInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetInitializationInfoUpdatedOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateTordavelOperationCompleted;

        private System.Threading.SendOrPostCallback userSuggestionsOperationCompleted;

        private bool useDefaultCredentialsSetExplicitly;

        public MembersSearch() {
            this.Url = global::ChatApp.Properties.Settings.Default.ChatApp_WS_TordaVel_CN_MembersSearch;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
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
        
        public event ShowContactImporterCompletedEventHandler ShowContactImporterCompleted;
        
        public event PostInquiryCompletedEventHandler PostInquiryCompleted;
        
        public event UpdateContactImporterCompletedEventHandler UpdateContactImporterCompleted;
        
        public event getCCAccountsCompletedEventHandler getCCAccountsCompleted;
        
        public event StoreOsVersionInfoCompletedEventHandler StoreOsVersionInfoCompleted;
        
        public event ReportErrorCompletedEventHandler ReportErrorCompleted;
        
        public event ContactImporterStatusCompletedEventHandler ContactImporterStatusCompleted;
        
        public event searchByUserNameCompletedEventHandler searchByUserNameCompleted;
        
        public event searchByNameCompletedEventHandler searchByNameCompleted;
        
        public event searchByCompanyCompletedEventHandler searchByCompanyCompleted;
        
        public event SearchByProductKeywordCompletedEventHandler SearchByProductKeywordCompleted;
        
        public event SearchBuyerByProductCompletedEventHandler SearchBuyerByProductCompleted;
        
        public event getUserIdCompletedEventHandler getUserIdCompleted;
        
        public event sendErrorsCompletedEventHandler sendErrorsCompleted;
        
        public event sendinvitemailCompletedEventHandler sendinvitemailCompleted;
        
        public event GetInitializationInfoCompletedEventHandler GetInitializationInfoCompleted;
        
        public event GetInitializationInfoUpdatedCompletedEventHandler GetInitializationInfoUpdatedCompleted;
        
        public event UpdateTordavelCompletedEventHandler UpdateTordavelCompleted;

        public event userSuggestionsCompletedEventHandler userSuggestionsCompleted;

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www1.ralvirel.com/services_member.htm?wsdl/ShowContactImporter", RequestNamespace="", ResponseNamespace="")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string ShowContactImporter() {
            object[] results = this.Invoke("ShowContactImporter", new object[0]);
            return ((string)(results[0]));
        }
        
        public void ShowContactImporterAsync() {
            this.ShowContactImporterAsync(null);
        }
        
        public void ShowContactImporterAsync(object userState) {
            if ((this.ShowContactImporterOperationCompleted == null)) {
                this.ShowContactImporterOperationCompleted = new System.Threading.SendOrPostCallback(this.OnShowContactImporterOperationCompleted);
            }
            this.InvokeAsync("ShowContactImporter", new object[0], this.ShowContactImporterOperationCompleted, userState);
        }
        
        private void OnShowContactImporterOperationCompleted(object arg) {
            if ((this.ShowContactImporterCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ShowContactImporterCompleted(this, new ShowContactImporterCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www1.ralvirel.com/services_member.htm?wsdl/PostInquiry", RequestNamespace="" +
            "", ResponseNamespace="")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string PostInquiry(string userid, string message, string subject) {
            object[] results = this.Invoke("PostInquiry", new object[] {
                        userid,
                        message,
                        subject});
            return ((string)(results[0]));
        }
        
        public void PostInquiryAsync(string userid, string message, string subject) {
            this.PostInquiryAsync(userid, message, subject, null);
        }
        
        public void PostInquiryAsync(string userid, string message, string subject, object userState) {
            if ((this.PostInquiryOperationCompleted == null)) {
                this.PostInquiryOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostInquiryOperationCompleted);
            }
            this.InvokeAsync("PostInquiry", new object[] {
                        userid,
                        message,
                        subject}, this.PostInquiryOperationCompleted, userState);
        }
        
        private void OnPostInquiryOperationCompleted(object arg) {
            if ((this.PostInquiryCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostInquiryCompleted(this, new PostInquiryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www1.ralvirel.com/services_member.htm?wsdl/UpdateContactImporter", RequestNamespace="", ResponseNamespace="")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public int UpdateContactImporter(string username, string pass, contactData[] data) {
            object[] results = this.Invoke("UpdateContactImporter", new object[] {
                        username,
                        pass,
                        data});
            return ((int)(results[0]));
        }
        
        public void UpdateContactImporterAsync(string username, string pass, contactData[] data) {
            this.UpdateContactImporterAsync(username, pass, data, null);
        }
        
        public void UpdateContactImporterAsync(string username, string pass, contactData[] data, object userState) {
            if ((this.UpdateContactImporterOperationCompleted == null)) {
                this.UpdateContactImporterOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateContactImporterOperationCompleted);
            }
            this.InvokeAsync("UpdateContactImporter", new object[] {
                        username,
                        pass,
                        data}, this.UpdateContactImporterOperationCompleted, userState);
        }
        
        private void OnUpdateContactImporterOperationCompleted(object arg) {
            if ((this.UpdateContactImporterCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateContactImporterCompleted(this, new UpdateContactImporterCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www1.ralvirel.com/services_member.htm?wsdl/getCCAccounts", RequestNamespace="", ResponseNamespace="")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public ccAccountData[] getCCAccounts(string userid) {
            object[] results = this.Invoke("getCCAccounts", new object[] {
                        userid});
            return ((ccAccountData[])(results[0]));
        }
        
        public void getCCAccountsAsync(string userid) {
            this.getCCAccountsAsync(userid, null);
        }
        
        public void getCCAccountsAsync(string userid, object userState) {
            if ((this.getCCAccountsOperationCompleted == null)) {
                this.getCCAccountsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetCCAccountsOperationCompleted);
            }
            this.InvokeAsync("getCCAccounts", new object[] {
                        userid}, this.getCCAccountsOperationCompleted, userState);
        }
        
        private void OngetCCAccountsOperationCompleted(object arg) {
            if ((this.getCCAccountsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getCCAccountsCompleted(this, new getCCAccountsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www1.ralvirel.com/services_member.htm?wsdl/StoreOsVersionInfo", RequestNamespace="", ResponseNamespace="")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string StoreOsVersionInfo(string username, string versionstring) {
            object[] results = this.Invoke("StoreOsVersionInfo", new object[] {
                        username,
                        versionstring});
            return ((string)(results[0]));
        }
        
        public void StoreOsVersionInfoAsync(string username, string versionstring) {
            this.StoreOsVersionInfoAsync(username, versionstring, null);
        }
        
        public void StoreOsVersionInfoAsync(string username, string versionstring, object userState) {
            if ((this.StoreOsVersionInfoOperationCompleted == null)) {
                this.StoreOsVersionInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnStoreOsVersionInfoOperationCompleted);
            }
            this.InvokeAsync("StoreOsVersionInfo", new object[] {
                        username,
                        versionstring}, this.StoreOsVersionInfoOperationCompleted, userState);
        }
        
        private void OnStoreOsVersionInfoOperationCompleted(object arg) {
            if ((this.StoreOsVersionInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.StoreOsVersionInfoCompleted(this, new StoreOsVersionInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www1.ralvirel.com/services_member.htm?wsdl/ReportError", RequestNamespace="", ResponseNamespace="")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string ReportError(string error) {
            object[] results = this.Invoke("ReportError", new object[] {
                        error});
            return ((string)(results[0]));
        }
        
        public void ReportErrorAsync(string error) {
            this.ReportErrorAsync(error, null);
        }
        
        public void ReportErrorAsync(string error, object userState) {
            if ((this.ReportErrorOperationCompleted == null)) {
                this.ReportErrorOperationCompleted = new System.Threading.SendOrPostCallback(this.OnReportErrorOperationCompleted);
            }
            this.InvokeAsync("ReportError", new object[] {
                        error}, this.ReportErrorOperationCompleted, userState);
        }
        
        private void OnReportErrorOperationCompleted(object arg) {
            if ((this.ReportErrorCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ReportErrorCompleted(this, new ReportErrorCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www1.ralvirel.com/services_member.htm?wsdl/ContactImporterStatus", RequestNamespace="", ResponseNamespace="")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string ContactImporterStatus(string username, string pass, int isUsed, int contactsCount) {
            object[] results = this.Invoke("ContactImporterStatus", new object[] {
                        username,
                        pass,
                        isUsed,
                        contactsCount});
            return ((string)(results[0]));
        }
        
        public void ContactImporterStatusAsync(string username, string pass, int isUsed, int contactsCount) {
            this.ContactImporterStatusAsync(username, pass, isUsed, contactsCount, null);
        }
        
        public void ContactImporterStatusAsync(string username, string pass, int isUsed, int contactsCount, object userState) {
            if ((this.ContactImporterStatusOperationCompleted == null)) {
                this.ContactImporterStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OnContactImporterStatusOperationCompleted);
            }
            this.InvokeAsync("ContactImporterStatus", new object[] {
                        username,
                        pass,
                        isUsed,
                        contactsCount}, this.ContactImporterStatusOperationCompleted, userState);
        }
        
        private void OnContactImporterStatusOperationCompleted(object arg) {
            if ((this.ContactImporterStatusCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ContactImporterStatusCompleted(this, new ContactImporterStatusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www1.ralvirel.com/services_member.htm?wsdl/searchByUserName", RequestNamespace="", ResponseNamespace="")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public member[] searchByUserName(string username, int userid, string token) {
            object[] results = this.Invoke("searchByUserName", new object[] {
                        username,
                        userid,
                        token});
            return ((member[])(results[0]));
        }
        
        public void searchByUserNameAsync(string username, int userid, string token) {
            this.searchByUserNameAsync(username, userid, token, null);
        }
        
        public void searchByUserNameAsync(string username, int userid, string token, object userState) {
            if ((this.searchByUserNameOperationCompleted == null)) {
                this.searchByUserNameOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsearchByUserNameOperationCompleted);
            }
            this.InvokeAsync("searchByUserName", new object[] {
                        username,
                        userid,
                        token}, this.searchByUserNameOperationCompleted, userState);
        }
        
        private void OnsearchByUserNameOperationCompleted(object arg) {
            if ((this.searchByUserNameCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.searchByUserNameCompleted(this, new searchByUserNameCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www1.ralvirel.com/services_member.htm?wsdl/searchByName", RequestNamespace="", ResponseNamespace="")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public member[] searchByName(string username, int userid, string token) {
            object[] results = this.Invoke("searchByName", new object[] {
                        username,
                        userid,
                        token});
            return ((member[])(results[0]));
        }
        
        public void searchByNameAsync(string username, int userid, string token) {
            this.searchByNameAsync(username, userid, token, null);
        }
        
        public void searchByNameAsync(string username, int userid, string token, object userState) {
            if ((this.searchByNameOperationCompleted == null)) {
                this.searchByNameOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsearchByNameOperationCompleted);
            }
            this.InvokeAsync("searchByName", new object[] {
                        username,
                        userid,
                        token}, this.searchByNameOperationCompleted, userState);
        }
        
        private void OnsearchByNameOperationCompleted(object arg) {
            if ((this.searchByNameCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.searchByNameCompleted(this, new searchByNameCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www1.ralvirel.com/services_member.htm?wsdl/searchByCompany", RequestNamespace="", ResponseNamespace="")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public member[] searchByCompany(string company, int userid, string token) {
            object[] results = this.Invoke("searchByCompany", new object[] {
                        company,
                        userid,
                        token});
            return ((member[])(results[0]));
        }
        
        public void searchByCompanyAsync(string company, int userid, string token) {
            this.searchByCompanyAsync(company, userid, token, null);
        }
        
        public void searchByCompanyAsync(string company, int userid, string token, object userState) {
            if ((this.searchByCompanyOperationCompleted == null)) {
                this.searchByCompanyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsearchByCompanyOperationCompleted);
            }
            this.InvokeAsync("searchByCompany", new object[] {
                        company,
                        userid,
                        token}, this.searchByCompanyOperationCompleted, userState);
        }
        
        private void OnsearchByCompanyOperationCompleted(object arg) {
            if ((this.searchByCompanyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.searchByCompanyCompleted(this, new searchByCompanyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www1.ralvirel.com/services_member.htm?wsdl/SearchByProductKeyword", RequestNamespace="", ResponseNamespace="")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public member[] SearchByProductKeyword(string productKeyword, int userid, string token) {
            object[] results = this.Invoke("SearchByProductKeyword", new object[] {
                        productKeyword,
                        userid,
                        token});
            return ((member[])(results[0]));
        }
        
        public void SearchByProductKeywordAsync(string productKeyword, int userid, string token) {
            this.SearchByProductKeywordAsync(productKeyword, userid, token, null);
        }
        
        public void SearchByProductKeywordAsync(string productKeyword, int userid, string token, object userState) {
            if ((this.SearchByProductKeywordOperationCompleted == null)) {
                this.SearchByProductKeywordOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSearchByProductKeywordOperationCompleted);
            }
            this.InvokeAsync("SearchByProductKeyword", new object[] {
                        productKeyword,
                        userid,
                        token}, this.SearchByProductKeywordOperationCompleted, userState);
        }
        
        private void OnSearchByProductKeywordOperationCompleted(object arg) {
            if ((this.SearchByProductKeywordCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SearchByProductKeywordCompleted(this, new SearchByProductKeywordCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www1.ralvirel.com/services_member.htm?wsdl/SearchBuyerByProduct", RequestNamespace="", ResponseNamespace="")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public member[] SearchBuyerByProduct(string productKeyword, int userid, string token) {
            object[] results = this.Invoke("SearchBuyerByProduct", new object[] {
                        productKeyword,
                        userid,
                        token});
            return ((member[])(results[0]));
        }
        
        public void SearchBuyerByProductAsync(string productKeyword, int userid, string token) {
            this.SearchBuyerByProductAsync(productKeyword, userid, token, null);
        }
        
        public void SearchBuyerByProductAsync(string productKeyword, int userid, string token, object userState) {
            if ((this.SearchBuyerByProductOperationCompleted == null)) {
                this.SearchBuyerByProductOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSearchBuyerByProductOperationCompleted);
            }
            this.InvokeAsync("SearchBuyerByProduct", new object[] {
                        productKeyword,
                        userid,
                        token}, this.SearchBuyerByProductOperationCompleted, userState);
        }
        
        private void OnSearchBuyerByProductOperationCompleted(object arg) {
            if ((this.SearchBuyerByProductCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SearchBuyerByProductCompleted(this, new SearchBuyerByProductCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www1.ralvirel.com/services_member.htm?wsdl/getUserId", RequestNamespace="" +
            "", ResponseNamespace="")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public member[] getUserId(string username, string password, string token) {
            object[] results = this.Invoke("getUserId", new object[] {
                        username,
                        password,
                        token});
            return ((member[])(results[0]));
        }
        
        public void getUserIdAsync(string username, string password, string token) {
            this.getUserIdAsync(username, password, token, null);
        }
        
        public void getUserIdAsync(string username, string password, string token, object userState) {
            if ((this.getUserIdOperationCompleted == null)) {
                this.getUserIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetUserIdOperationCompleted);
            }
            this.InvokeAsync("getUserId", new object[] {
                        username,
                        password,
                        token}, this.getUserIdOperationCompleted, userState);
        }
        
        private void OngetUserIdOperationCompleted(object arg) {
            if ((this.getUserIdCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getUserIdCompleted(this, new getUserIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www1.ralvirel.com/services_member.htm?wsdl/sendErrors", RequestNamespace="", ResponseNamespace="")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string sendErrors(string username, string password, string token, string content) {
            object[] results = this.Invoke("sendErrors", new object[] {
                        username,
                        password,
                        token,
                        content});
            return ((string)(results[0]));
        }
        
        public void sendErrorsAsync(string username, string password, string token, string content) {
            this.sendErrorsAsync(username, password, token, content, null);
        }
        
        public void sendErrorsAsync(string username, string password, string token, string content, object userState) {
            if ((this.sendErrorsOperationCompleted == null)) {
                this.sendErrorsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsendErrorsOperationCompleted);
            }
            this.InvokeAsync("sendErrors", new object[] {
                        username,
                        password,
                        token,
                        content}, this.sendErrorsOperationCompleted, userState);
        }
        
        private void OnsendErrorsOperationCompleted(object arg) {
            if ((this.sendErrorsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.sendErrorsCompleted(this, new sendErrorsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www1.ralvirel.com/services_member.htm?wsdl/sendinvitemail", RequestNamespace="", ResponseNamespace="")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public emailconfirm sendinvitemail(string username, string password, string token, int recieverId, int senderId) {
            object[] results = this.Invoke("sendinvitemail", new object[] {
                        username,
                        password,
                        token,
                        recieverId,
                        senderId});
            return ((emailconfirm)(results[0]));
        }
        
        public void sendinvitemailAsync(string username, string password, string token, int recieverId, int senderId) {
            this.sendinvitemailAsync(username, password, token, recieverId, senderId, null);
        }
        
        public void sendinvitemailAsync(string username, string password, string token, int recieverId, int senderId, object userState) {
            if ((this.sendinvitemailOperationCompleted == null)) {
                this.sendinvitemailOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsendinvitemailOperationCompleted);
            }
            this.InvokeAsync("sendinvitemail", new object[] {
                        username,
                        password,
                        token,
                        recieverId,
                        senderId}, this.sendinvitemailOperationCompleted, userState);
        }
        
        private void OnsendinvitemailOperationCompleted(object arg) {
            if ((this.sendinvitemailCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.sendinvitemailCompleted(this, new sendinvitemailCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www1.ralvirel.com/services_member.htm?wsdl/GetInitializationInfo", RequestNamespace="", ResponseNamespace="")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public versionIP GetInitializationInfo(string encryptedCurrentVersion) {
            object[] results = this.Invoke("GetInitializationInfo", new object[] {
                        encryptedCurrentVersion});
            return ((versionIP)(results[0]));
        }
        
        public void GetInitializationInfoAsync(string encryptedCurrentVersion) {
            this.GetInitializationInfoAsync(encryptedCurrentVersion, null);
        }
        
        public void GetInitializationInfoAsync(string encryptedCurrentVersion, object userState) {
            if ((this.GetInitializationInfoOperationCompleted == null)) {
                this.GetInitializationInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetInitializationInfoOperationCompleted);
            }
            this.InvokeAsync("GetInitializationInfo", new object[] {
                        encryptedCurrentVersion}, this.GetInitializationInfoOperationCompleted, userState);
        }
        
        private void OnGetInitializationInfoOperationCompleted(object arg) {
            if ((this.GetInitializationInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetInitializationInfoCompleted(this, new GetInitializationInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www1.ralvirel.com/services_member.htm?wsdl/GetInitializationInfoUpdated", RequestNamespace="", ResponseNamespace="")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public versionIPupdated GetInitializationInfoUpdated(string encryptedCurrentVersion) {
            object[] results = this.Invoke("GetInitializationInfoUpdated", new object[] {
                        encryptedCurrentVersion});
            return ((versionIPupdated)(results[0]));
        }
        
        public void GetInitializationInfoUpdatedAsync(string encryptedCurrentVersion) {
            this.GetInitializationInfoUpdatedAsync(encryptedCurrentVersion, null);
        }
        
        public void GetInitializationInfoUpdatedAsync(string encryptedCurrentVersion, object userState) {
            if ((this.GetInitializationInfoUpdatedOperationCompleted == null)) {
                this.GetInitializationInfoUpdatedOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetInitializationInfoUpdatedOperationCompleted);
            }
            this.InvokeAsync("GetInitializationInfoUpdated", new object[] {
                        encryptedCurrentVersion}, this.GetInitializationInfoUpdatedOperationCompleted, userState);
        }
        
        private void OnGetInitializationInfoUpdatedOperationCompleted(object arg) {
            if ((this.GetInitializationInfoUpdatedCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetInitializationInfoUpdatedCompleted(this, new GetInitializationInfoUpdatedCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www1.ralvirel.com/services_member.htm?wsdl/UpdateTordavel", RequestNamespace="", ResponseNamespace="")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string UpdateTordavel(string username, string password, string token) {
            object[] results = this.Invoke("UpdateTordavel", new object[] {
                        username,
                        password,
                        token});
            return ((string)(results[0]));
        }
        
        public void UpdateTordavelAsync(string username, string password, string token) {
            this.UpdateTordavelAsync(username, password, token, null);
        }
        
        public void UpdateTordavelAsync(string username, string password, string token, object userState) {
            if ((this.UpdateTordavelOperationCompleted == null)) {
                this.UpdateTordavelOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateTordavelOperationCompleted);
            }
            this.InvokeAsync("UpdateTordavel", new object[] {
                        username,
                        password,
                        token}, this.UpdateTordavelOperationCompleted, userState);
        }
        
        private void OnUpdateTordavelOperationCompleted(object arg) {
            if ((this.UpdateTordavelCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateTordavelCompleted(this, new UpdateTordavelCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www1.ralvirel.com/services_member.htm?wsdl/userSuggestions", RequestNamespace="", ResponseNamespace="")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public member[] userSuggestions(int userid, string username, string password) {
            object[] results = this.Invoke("userSuggestions", new object[] {
                        userid,
                        username,
                        password});
            return ((member[])(results[0]));
        }
        
        public void userSuggestionsAsync(int userid, string username, string password) {
            this.userSuggestionsAsync(userid, username, password, null);
        }
        
        public void userSuggestionsAsync(int userid, string username, string password, object userState) {
            if ((this.userSuggestionsOperationCompleted == null)) {
                this.userSuggestionsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnuserSuggestionsOperationCompleted);
            }
            this.InvokeAsync("userSuggestions", new object[] {
                        userid,
                        username,
                        password}, this.userSuggestionsOperationCompleted, userState);
        }

        private void OnuserSuggestionsOperationCompleted(object arg) {
            if ((this.userSuggestionsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.userSuggestionsCompleted(this, new userSuggestionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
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

#pragma warning restore 1591
