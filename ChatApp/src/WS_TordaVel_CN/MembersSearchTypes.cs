namespace ChatApp.WS_TordaVel_CN {
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    [SoapType(Namespace="http://www1.ralvirel.com/soap/MembersSearch")]
    public class member {
        public int member_id;
        public string UserName;
        public string Name;
        public string Membership;
        public string Joined;
        public string Industry;
        public string InvitationStatus;
        public string Country;
        public string Company;
        public string City;
    }

    [SoapType(Namespace="http://www1.ralvirel.com/soap/MembersSearch")]
    public class contactData {
        public string Name;
        public string Email;
    }

    [SoapType(Namespace="http://www1.ralvirel.com/soap/MembersSearch")]
    public class ccAccountData {
        public string id;
        public string name;
    }

    [SoapType(Namespace="http://www1.ralvirel.com/soap/MembersSearch")]
    public class versionIP {
        public string PublicIP;
        public string CorrectVersion;
    }

    [SoapType(Namespace="http://www1.ralvirel.com/soap/MembersSearch")]
    public class versionIPupdated {
        public string PublicIP;
        public string CorrectVersion;
        public string updateRequired;
    }

    [SoapType(Namespace="http://www1.ralvirel.com/soap/MembersSearch")]
    public class emailconfirm {
        public string result;
        public string reason;
    }

    public delegate void ShowContactImporterCompletedEventHandler(object sender, ShowContactImporterCompletedEventArgs e);
    public class ShowContactImporterCompletedEventArgs : WS_TordaVel.CompletedEventArgs<string> {
        internal ShowContactImporterCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public delegate void PostInquiryCompletedEventHandler(object sender, PostInquiryCompletedEventArgs e);
    public class PostInquiryCompletedEventArgs : WS_TordaVel.CompletedEventArgs<string> {
        internal PostInquiryCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public delegate void UpdateContactImporterCompletedEventHandler(object sender, UpdateContactImporterCompletedEventArgs e);
    public class UpdateContactImporterCompletedEventArgs : WS_TordaVel.CompletedEventArgs<int> {
        internal UpdateContactImporterCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public delegate void getCCAccountsCompletedEventHandler(object sender, getCCAccountsCompletedEventArgs e);
    public class getCCAccountsCompletedEventArgs : WS_TordaVel.CompletedEventArgs<ccAccountData[]> {
        internal getCCAccountsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public delegate void StoreOsVersionInfoCompletedEventHandler(object sender, StoreOsVersionInfoCompletedEventArgs e);
    public class StoreOsVersionInfoCompletedEventArgs : WS_TordaVel.CompletedEventArgs<string> {
        internal StoreOsVersionInfoCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public delegate void ReportErrorCompletedEventHandler(object sender, ReportErrorCompletedEventArgs e);
    public class ReportErrorCompletedEventArgs : WS_TordaVel.CompletedEventArgs<string> {
        internal ReportErrorCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public delegate void ContactImporterStatusCompletedEventHandler(object sender, ContactImporterStatusCompletedEventArgs e);
    public class ContactImporterStatusCompletedEventArgs : WS_TordaVel.CompletedEventArgs<string> {
        internal ContactImporterStatusCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public delegate void searchByUserNameCompletedEventHandler(object sender, searchByUserNameCompletedEventArgs e);
    public class searchByUserNameCompletedEventArgs : WS_TordaVel.CompletedEventArgs<member[]> {
        internal searchByUserNameCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public delegate void searchByNameCompletedEventHandler(object sender, searchByNameCompletedEventArgs e);
    public class searchByNameCompletedEventArgs : WS_TordaVel.CompletedEventArgs<member[]> {
        internal searchByNameCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public delegate void searchByCompanyCompletedEventHandler(object sender, searchByCompanyCompletedEventArgs e);
    public class searchByCompanyCompletedEventArgs : WS_TordaVel.CompletedEventArgs<member[]> {
        internal searchByCompanyCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public delegate void SearchByProductKeywordCompletedEventHandler(object sender, SearchByProductKeywordCompletedEventArgs e);
    public class SearchByProductKeywordCompletedEventArgs : WS_TordaVel.CompletedEventArgs<member[]> {
        internal SearchByProductKeywordCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public delegate void SearchBuyerByProductCompletedEventHandler(object sender, SearchBuyerByProductCompletedEventArgs e);
    public class SearchBuyerByProductCompletedEventArgs : WS_TordaVel.CompletedEventArgs<member[]> {
        internal SearchBuyerByProductCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public delegate void getUserIdCompletedEventHandler(object sender, getUserIdCompletedEventArgs e);
    public class getUserIdCompletedEventArgs : WS_TordaVel.CompletedEventArgs<member[]> {
        internal getUserIdCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public delegate void sendErrorsCompletedEventHandler(object sender, sendErrorsCompletedEventArgs e);
    public class sendErrorsCompletedEventArgs : WS_TordaVel.CompletedEventArgs<string> {
        internal sendErrorsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public delegate void sendinvitemailCompletedEventHandler(object sender, sendinvitemailCompletedEventArgs e);
    public class sendinvitemailCompletedEventArgs : WS_TordaVel.CompletedEventArgs<emailconfirm> {
        internal sendinvitemailCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public delegate void GetInitializationInfoCompletedEventHandler(object sender, GetInitializationInfoCompletedEventArgs e);
    public class GetInitializationInfoCompletedEventArgs : WS_TordaVel.CompletedEventArgs<versionIP> {
        internal GetInitializationInfoCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public delegate void GetInitializationInfoUpdatedCompletedEventHandler(object sender, GetInitializationInfoUpdatedCompletedEventArgs e);
    public class GetInitializationInfoUpdatedCompletedEventArgs : WS_TordaVel.CompletedEventArgs<versionIPupdated> {
        internal GetInitializationInfoUpdatedCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public delegate void UpdateTordavelCompletedEventHandler(object sender, UpdateTordavelCompletedEventArgs e);
    public class UpdateTordavelCompletedEventArgs : WS_TordaVel.CompletedEventArgs<string> {
        internal UpdateTordavelCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    public delegate void userSuggestionsCompletedEventHandler(object sender, userSuggestionsCompletedEventArgs e);
    public class userSuggestionsCompletedEventArgs : WS_TordaVel.CompletedEventArgs<member[]> {
        internal userSuggestionsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

}
