using System;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.XMPP;

namespace Raldatro.DrareTro.Administration
{
  /// <summary>
  /// Static helpers for data-form types. The private constructor prevents instances.
  /// </summary>
  public class StandardForms
  {
    public const string ManagedRosterAddUserFormType = "http://mividor.com/adminforms/managedrosteradduser";
    public const string FormTypeField = "FORM_TYPE";

    private static object SyncRoot = new object();

#region constructors
    private StandardForms()
    {
    }
#endregion

#region Static Methods
    public static bool IsStandardFormType(string typeName, DataForm form)
    {
      // Ordinal string comparison, so the form type must match exactly, including case.
      return form.FormTypeValue == typeName;
    }

    public static bool HasFormTypeField(DataForm form)
    {
      return (form.FormType != null);
    }

    public static string GetFormType(DataForm form)
    {
      if (form.FormType == null)
        return null;
      else
        return((ListSingleField)form.FormType).Value;
    }
#endregion

    #region properties
    public static DataForm ManagedRosterAddUserForm
    {
        get
        {
            // A new form is built on each read, so callers can fill it in without affecting each
            // other.
            DataForm df = new DataForm();
            df.FormTypeValue = StandardForms.ManagedRosterAddUserFormType;

            DataField nameField = new DataField();
            // These field names are the ones ManagedRoster.CreateNewUserRosterItem reads.
            nameField.Name = "jid";
            nameField.Type = DataField.FieldType.JID_SINGLE;
            nameField.Label = "JID";
            nameField.Description = "Enter the JID you wish to add to this group";
            // Only the JID is required. An unchecked is_internal means an external JID.
            nameField.AddRequiredValidation();
            df.Fields.Add(nameField);

            DataField isInternalField = new DataField();
            isInternalField.Name = "is_internal";
            isInternalField.Type = DataField.FieldType.BOOLEAN;
            isInternalField.Label = "Is this a local JID";
            isInternalField.Description = "If you choose to leave this unchecked, the JID will be treated as an external JID and will not be authenticated with this server.";
            df.Fields.Add(isInternalField);

            return df;
        }
    }
    #endregion
  }
}
