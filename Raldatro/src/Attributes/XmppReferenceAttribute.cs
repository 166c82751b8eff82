using System;

namespace Raldatro.Attributes
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class XmppReferenceAttribute : Attribute
    {
        public XmppReferenceAttribute(string reference, string description)
        {
            Reference = reference;
            Description = description;
        }

        public string Reference { get; private set; }

        public string Description { get; private set; }
    }
}
