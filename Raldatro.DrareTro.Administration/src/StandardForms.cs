/*
 * Provides helpers for forms that identify their kind through a hidden FORM_TYPE field, and builds
 * the form used to add a user to a managed roster. ManagedRoster puts FormTypeField on each
 * request it sends. GetFormType reads the field back as text so that forms can be told apart by
 * comparing strings.
 */
using System;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.Extensions.Data;

namespace Raldatro.DrareTro.Administration
{
  public class StandardForms
  {
    public const string ManagedRosterAddUserFormType = "http://mividor.com/adminforms/managedrosteradduser";
    public const string FormTypeField = "FORM_TYPE";

    private static object SyncRoot = new object();

#region constructors
    /// <summary>
    /// The private constructor means the class is used only through its static members.
    /// </summary>
    private StandardForms()
    {
    }
#endregion

#region Static Methods
    public static bool IsStandardFormType(string typeName, DataForm form)
    {
      // A form without the field gives null, which matches only a null typeName.
      return GetFormType(form) == typeName;
    }

    public static bool HasFormTypeField(DataForm form)
    {
      return (form.Fields[FormTypeField] != null);
    }

    public static string GetFormType(DataForm form)
    {
      // The field is looked up by its Var name, and its value is converted to text.
      if (form.Fields[FormTypeField] == null)
        return null;
      else
        return Convert.ToString(form.Fields[FormTypeField].Value);
    }
#endregion

    #region properties
    public static DataForm ManagedRosterAddUserForm
    {
        get
        {
            // Each read builds a new form, so callers can fill one in without affecting others.
            DataForm df = new DataForm();
            df.Fields.Add(new HiddenField(String.Empty, FormTypeField, false, StandardForms.ManagedRosterAddUserFormType));

            DataField nameField = new JIDSingleField();
            nameField.Var = "jid";
            nameField.Label = "JID";
            nameField.Description = "Enter the JID you wish to add to this group";
            nameField.Required = true;
            df.Fields.Add(nameField);

            // ManagedRoster.CreateNewUserRosterItem reads the "jid" and "is_internal" fields back
            // from the submitted form.
            DataField isInternalField = new BooleanField();
            isInternalField.Var = "is_internal";
            isInternalField.Label = "Is this a local JID";
            isInternalField.Description = "If you choose to leave this unchecked, the JID will be treated as an external JID and will not be authenticated with this server.";
            df.Fields.Add(isInternalField);

            return df;
        }
    }
    #endregion
  }
}
