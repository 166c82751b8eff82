using System.IO;
using System;

namespace ChatApp.Controllers
{
    public static class Constants
    {
        public const string SERVER_NAME = "@localhost";
        public const string MULTICAST_SERVER = "multicast.localhost";
        public static readonly string CONNECTION_STRING = "Data Source=" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TordaVel.sdf");
    }

    public enum En_Search_Type
    {
        SEARCH_BY_USERNAME,
        SEARCH_BY_FULLNAME,
        SEARCH_BY_COMPANY,
        SEARCH_BY_PRODUCTS,
        SEARCH_DEFAULT
    }

    public enum En_Membership_Type
    {
        FREE = 0,
        GK = 1,
        SK = 2
    }

    public enum En_Privacy_List_Type
    {
        JID,
        GROUP,
        SUBSCRIPTION
    }

    public enum En_Privacy_List_Action
    {
        ALLOW,
        DENY
    }
}
