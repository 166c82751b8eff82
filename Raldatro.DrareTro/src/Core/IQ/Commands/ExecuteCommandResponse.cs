/*
 * Models the result of an ad-hoc command as an IQ result whose command child carries sessionid,
 * node and status attributes, a default action, notes and a payload package. After the base class
 * has run, GetProperties writes these fields into the command element under iq. SetProperties
 * reads them back, clearing notes and package first so a reused instance does not accumulate
 * entries. Elements named actions or note are kept out of the package in both directions, because
 * their own steps handle them. MoveToNamespace rebuilds payload elements that have no namespace in
 * the package namespace before they are appended.
 */
using System;
using System.Xml;

using Raldatro.Trace;

using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Commands
{
  #region ExecuteCommandResponse
  [Traceable(TraceLevel.Verbose)]
  public class ExecuteCommandResponse : IQResultPacket
  {
    #region Construction
    /// <summary>
    /// Session ID and node start as fresh GUID strings, so each instance has unique values until a
    /// constructor or SetProperties replaces them. The three collections start empty.
    /// </summary>
    public ExecuteCommandResponse() : base("http://jabber.org/protocol/commands", "command")
    {
      this._type = typeof(ExecuteCommandResponse);
      this._sessionID = System.Guid.NewGuid().ToString();
      this._node = System.Guid.NewGuid().ToString();
      this._package = new CommandPayloadCollection();
      this._actions = new CommandActionsCollection();
      this._notes = new CommandNotesCollection();
    }

    /// <summary>
    /// Node is copied from the request so the reply names the same command. The session ID is still
    /// a new GUID, not one taken from the request.
    /// </summary>
    public ExecuteCommandResponse(ExecuteCommandRequest req, CommandStatusAttributeEnum status) : base("http://jabber.org/protocol/commands", "command", req)
    {
      this._type = typeof(ExecuteCommandResponse);
      this._sessionID = System.Guid.NewGuid().ToString();
      this._node = System.Guid.NewGuid().ToString();
      this._package = new CommandPayloadCollection();
      this._actions = new CommandActionsCollection();
      this._notes = new CommandNotesCollection();
      this.Node = req.Node;
      this.Status = status;
    }

    /// <summary>
    /// Chains to the default constructor for the GUIDs and empty collections, then overwrites the
    /// node and status. The session ID stays a new GUID.
    /// </summary>
    public ExecuteCommandResponse(string node, JabberID To, JabberID From, CommandStatusAttributeEnum status) : this ()
    {
      this._node = node;
      this.To = To;
      this.From = From;
      this._status = status;
    }

    public ExecuteCommandResponse(string node, JabberID To, JabberID From, CommandStatusAttributeEnum status, string sessionID) : this ()
    {
      this._node = node;
      this.To = To;
      this.From = From;
      this._status = status;
      this._sessionID = sessionID;
    }

    /// <summary>
    /// The given collection reference replaces the empty one created by the default constructor.
    /// </summary>
    public ExecuteCommandResponse(string node, JabberID To, JabberID From, CommandStatusAttributeEnum status, string sessionID, CommandPayloadCollection package) : this ()
    {
      this._node = node;
      this.To = To;
      this.From = From;
      this._status = status;
      this._sessionID = sessionID;
      this._package = package;
    }

    public ExecuteCommandResponse(string node, JabberID To, JabberID From, CommandStatusAttributeEnum status, string sessionID, CommandPayloadCollection package, CommandAllowableActionElementsEnum defaultAction) : this()
    {
      this._node = node;
      this.To = To;
      this.From = From;
      this._status = status;
      this._sessionID = sessionID;
      this._package = package;
      this._defaultAction = defaultAction;
    }
    #endregion

    #region Propreties
    private CommandActionsCollection _actions;
    
    public CommandActionsCollection Actions
    {
      [System.Diagnostics.DebuggerStepThrough()]
      get {return this._actions;}
      [System.Diagnostics.DebuggerStepThrough()]
      set {this._actions = value;}
    }

    private CommandAllowableActionElementsEnum _defaultAction;
    
    public CommandAllowableActionElementsEnum DefaultAction
    {
      [System.Diagnostics.DebuggerStepThrough()]
      get {return this._defaultAction;}
      [System.Diagnostics.DebuggerStepThrough()]
      set {this._defaultAction = value;}
    }

    private string _node;
    
    public string Node
    {
      [System.Diagnostics.DebuggerStepThrough()]
      get {return this._node;}
      [System.Diagnostics.DebuggerStepThrough()]
      set {this._node = value;}
    }

    private CommandNotesCollection _notes;
    
    public CommandNotesCollection Notes
    {
      [System.Diagnostics.DebuggerStepThrough()]
      get {return this._notes;}
      [System.Diagnostics.DebuggerStepThrough()]
      set {this._notes = value;}
    }

    private CommandPayloadCollection _package;
    
    public CommandPayloadCollection Package
    {
      [System.Diagnostics.DebuggerStepThrough()]
      get {return this._package;}
      [System.Diagnostics.DebuggerStepThrough()]
      set {this._package = value;}
    }

    private string _sessionID;
    
    /// <summary>
    /// Has no setter; it changes only through the constructors and SetProperties.
    /// </summary>
    public string SessionID
    {
      [System.Diagnostics.DebuggerStepThrough()]
      get {return this._sessionID;}
    }

    private CommandStatusAttributeEnum _status;
    
    public CommandStatusAttributeEnum Status
    {
      [System.Diagnostics.DebuggerStepThrough()]
      get {return this._status;}
      [System.Diagnostics.DebuggerStepThrough()]
      set {this._status = value;}
    }

    private Type _type;

    #endregion
    #region Public Methods
    public override void GetProperties(XmlNode properties)
    {
      base.GetProperties (properties);

      // Properties must hold an iq element with a command child. Both lookups use the element
      // indexers, which return the first child with that name.
      XmlElement nodeIQElement = properties["iq"];

      XmlElement command = nodeIQElement["command"];
      XMLNodeUtilities.SetAttribute(command, "sessionid", this._sessionID);
      XMLNodeUtilities.SetAttribute(command, "node", this._node);
      XMLNodeUtilities.SetAttribute(command, "status", CommandUtilities.ConvertCommandStatusAttributeEnumToString(this._status));

      //====================================================================
      // do the default commands
      XmlElement defaultAction = (XmlElement)command.AppendChild(command.OwnerDocument.CreateElement("actions" , "http://jabber.org/protocol/commands"));
      // One actions element is always appended, and execute is always set from _defaultAction,
      // even when it still holds the enum's default value.
      XMLNodeUtilities.SetAttribute(defaultAction , "execute" , CommandUtilities.ConvertCommandAllowableActionElementsEnumToString(this._defaultAction));

      //====================================================================
      // do the notes
      foreach (CommandNote note in this._notes)
      {
        // Null notes are skipped. Every other note becomes one note element, with a type attribute
        // and its description as inner text.
        if (note != null)
        {
          // Create the note node
          XmlElement nodeNote = (XmlElement)command.AppendChild(command.OwnerDocument.CreateElement("note", "http://jabber.org/protocol/commands"));
          XMLNodeUtilities.SetAttribute(nodeNote, "type", CommandUtilities.ConvertCommandNoteTypeAttributeEnumToString(note.NoteType));
          nodeNote.InnerText = note.NoteDescription;
        }
      }

      //====================================================================
      // do the package
      foreach (XmlElement node in this._package)
      {
        // Actions and note elements are excluded because the steps above already write them;
        // including them would duplicate those elements. The check uses the qualified Name, so a
        // prefixed name such as x:note is not excluded.
        if (node != null && !node.Name.Equals("actions") && !node.Name.Equals("note"))
        {
          // ImportNode with deep set to true copies the payload into this document and leaves the
          // element in the package collection unchanged.
          XmlElement newNode = (XmlElement)command.OwnerDocument.ImportNode(node, true);
          
          // A payload element with no namespace is placed in the package namespace before it is
          // appended.
          if(newNode.NamespaceURI == string.Empty)
          {
            // An element's namespace cannot be changed in place, so a new element is built in the
            // package namespace instead.
            newNode = MoveToNamespace(newNode, "http://commands.example/commandpackage");
          }

          command.AppendChild(newNode);
        }
      }
    }

    public override void SetProperties(XmlNode properties)
    {
      // Clearing first means that loading an instance twice replaces notes and package rather than
      // appending to them.
      this._package.Clear();
      this._notes.Clear();

      base.SetProperties (properties);
      XmlElement req_or_res = properties["iq"];
      this.To = new JabberID(req_or_res.GetAttribute("to"));
      this.From = new JabberID(req_or_res.GetAttribute("from"));
      
      XmlElement command = req_or_res["command"];

      this._sessionID = command.GetAttribute("sessionid");
      this._node = command.GetAttribute("node");
      this._status = CommandUtilities.ConvertCommandStatusAttributeStringToEnum(command.GetAttribute("status"));

      XmlElement nodeAction = command["actions"];
      // Without an actions element, _defaultAction keeps whatever value it already had.
      if (nodeAction != null)
      {
        this._defaultAction = ConvertActionStringToEnum(nodeAction.GetAttribute("execute"));
      }

      // get notes
      foreach (XmlElement node in command.GetElementsByTagName("note"))
      {
        // GetElementsByTagName searches all descendants, so note elements nested inside payload
        // elements are also collected, not only direct children of command.
        this._notes.Add(new CommandNote(CommandUtilities.ConvertCommandNoteTypeAttributeStringToEnum(node.GetAttribute("type")), node.InnerText));
      }

      // get the package
      foreach (XmlElement node in command)
      {
        // Only direct children of command are visited here, unlike the note search above, and each
        // one is cast to XmlElement by the loop.
        if (!node.Name.Equals("actions") && !node.Name.Equals("note"))
        {
          this._package.Add(node);
        }
      }
    }

    /// <summary>
    /// Creates an element with the same local name in namespaceURI and copies every attribute
    /// except a plain xmlns declaration. It then moves the children across. The loop always takes
    /// FirstChild because AppendChild removes the node from its old parent. For example, three
    /// children are moved in three passes, and element is left empty.
    /// </summary>
    private static XmlElement MoveToNamespace(XmlElement element, string namespaceURI)
    {
      XmlElement moved = element.OwnerDocument.CreateElement(element.LocalName, namespaceURI);
      foreach (XmlAttribute attribute in element.Attributes)
      {
        if (!attribute.Name.Equals("xmlns"))
        {
          moved.SetAttributeNode((XmlAttribute)attribute.Clone());
        }
      }
      while (element.HasChildNodes)
      {
        moved.AppendChild(element.FirstChild);
      }
      return moved;
    }

    /// <summary>
    /// Returns the enum value whose string form equals action, compared ordinally and
    /// case-sensitively. An empty or unknown string gives
    /// default(CommandAllowableActionElementsEnum), the value zero.
    /// </summary>
    private static CommandAllowableActionElementsEnum ConvertActionStringToEnum(string action)
    {
      foreach (CommandAllowableActionElementsEnum value in Enum.GetValues(typeof(CommandAllowableActionElementsEnum)))
      {
        if (CommandUtilities.ConvertCommandAllowableActionElementsEnumToString(value) == action)
        {
          return value;
        }
      }
      return default(CommandAllowableActionElementsEnum);
    }
    #endregion
  }
  #endregion
}
