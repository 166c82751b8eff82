namespace ChatApp.Model
{
    public class MemberInfo
    {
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

    public class VersionInfo
    {
        public string PublicIP;
        public string CorrectVersion;
        public string updateRequired;
    }

    public class AccountCcInfo
    {
        public string Userid;
        public string Username;
        public bool IsRuntimeCC = true;
    }

    public class TranslateMessageInfo
    {
        public string Message;
        public string MessageId;
    }
}
