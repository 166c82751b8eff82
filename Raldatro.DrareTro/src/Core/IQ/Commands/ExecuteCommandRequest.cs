using System.Xml;

using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Commands
{
  /// <summary>
  /// An ad-hoc command execution request: the command node and the payload elements.
  /// </summary>
  public class ExecuteCommandRequest : IQSetPacket
  {
    private string _node;
    /// <summary>
    /// Initialised here so that every constructor starts with a collection. GetProperties and
    /// SetProperties use it without a null check.
    /// </summary>
    private CommandPayloadCollection _package = new CommandPayloadCollection();

    public ExecuteCommandRequest() : base(RegisteredJabberNamespaces.Commands, "command", typeof(ExecuteCommandResponse))
    {
    }

    public ExecuteCommandRequest(string node) : this()
    {
      this._node = node;
    }

    public ExecuteCommandRequest(string node, JabberID to) : this(node)
    {
      this.To = to;
    }

    public string Node
    {
      get { return this._node; }
      set { this._node = value; }
    }

    public CommandPayloadCollection Package
    {
      get { return this._package; }
      set { this._package = value; }
    }

    public override void GetProperties(XmlNode properties)
    {
      base.GetProperties(properties);

      XmlElement command = properties["iq"]["command"];
      XMLNodeUtilities.SetAttribute(command, "node", this._node);
      foreach (XmlElement node in this._package)
      {
        // ImportNode deep-copies each payload into the outgoing document. XmlNode.AppendChild
        // throws when given a node from another document.
        command.AppendChild(command.OwnerDocument.ImportNode(node, true));
      }
    }

    public override void SetProperties(XmlNode properties)
    {
      // Cleared before parsing so that a reused instance does not keep an earlier payload.
      this._package.Clear();
      base.SetProperties(properties);

      XmlElement command = properties["iq"]["command"];
      this._node = command.GetAttribute("node");
      foreach (XmlNode node in command.ChildNodes)
      {
        // Only element children become payload, so text and comment nodes are dropped. Each added
        // element stays attached to the source document.
        if (node is XmlElement)
        {
          this._package.Add((XmlElement)node);
        }
      }
    }
  }
}
