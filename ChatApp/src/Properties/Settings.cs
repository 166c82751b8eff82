namespace ChatApp.Properties {
    internal sealed partial class Settings {
        /// <summary>
        /// Keeps the password in memory for this run but writes it only when the user chose to remember it.
        /// </summary>
        public override void Save() {
            string password = this.Password;
            if (!this.RememberPassword) {
                this.Password = string.Empty;
            }
            base.Save();
            this.Password = password;
        }
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UserName {
            get { return ((string)(this["UserName"])); }
            set { this["UserName"] = value; }
        }
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Password {
            get { return ((string)(this["Password"])); }
            set { this["Password"] = value; }
        }
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool RememberPassword {
            get { return ((bool)(this["RememberPassword"])); }
            set { this["RememberPassword"] = value; }
        }
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool FirstRun {
            get { return ((bool)(this["FirstRun"])); }
            set { this["FirstRun"] = value; }
        }
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsAutomaticLogin {
            get { return ((bool)(this["IsAutomaticLogin"])); }
            set { this["IsAutomaticLogin"] = value; }
        }
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AutoReply {
            get { return ((bool)(this["AutoReply"])); }
            set { this["AutoReply"] = value; }
        }
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("I am away from my computer right now.")]
        public string AutoReplyMessage {
            get { return ((string)(this["AutoReplyMessage"])); }
            set { this["AutoReplyMessage"] = value; }
        }
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int AutoReplyStatus {
            get { return ((int)(this["AutoReplyStatus"])); }
            set { this["AutoReplyStatus"] = value; }
        }
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AutomaticTranslation {
            get { return ((bool)(this["AutomaticTranslation"])); }
            set { this["AutomaticTranslation"] = value; }
        }
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ProxyServer {
            get { return ((string)(this["ProxyServer"])); }
            set { this["ProxyServer"] = value; }
        }
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ProxyPort {
            get { return ((string)(this["ProxyPort"])); }
            set { this["ProxyPort"] = value; }
        }
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ProxyUsername {
            get { return ((string)(this["ProxyUsername"])); }
            set { this["ProxyUsername"] = value; }
        }
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ProxyPassword {
            get { return ((string)(this["ProxyPassword"])); }
            set { this["ProxyPassword"] = value; }
        }
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("127.0.0.1")]
        public string Server {
            get { return ((string)(this["Server"])); }
        }
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5222")]
        public int ServerPort {
            get { return ((int)(this["ServerPort"])); }
        }
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("TordaVel")]
        public string Resource {
            get { return ((string)(this["Resource"])); }
        }
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("8090")]
        public int ServerWebPort {
            get { return ((int)(this["ServerWebPort"])); }
        }
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("9050")]
        public int DefaultFileReceivePort {
            get { return ((int)(this["DefaultFileReceivePort"])); }
        }
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost:8090/signup")]
        public string SignupLink {
            get { return ((string)(this["SignupLink"])); }
        }
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost:8090/MembersSearch")]
        public string ChatApp_WS_TordaVel_CN_MembersSearch {
            get { return ((string)(this["ChatApp_WS_TordaVel_CN_MembersSearch"])); }
        }
    }
}
