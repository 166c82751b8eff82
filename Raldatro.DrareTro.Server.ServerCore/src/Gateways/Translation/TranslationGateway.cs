/*
 * Registers the XMPP language-translation disco feature and, when the jabber gateway configuration
 * turns it on, loads a pluggable translator from a configured assembly and type. It also wires up
 * version, disco info, disco items, language-support and translation packet handlers.
 * ReadConfiguration drives the whole setup: it resets the handler table, then loads the translator
 * before creating the handlers that receive this gateway, so they can read TranslationService.
 * When the flag is off, the gateway keeps its disco identity but handles no packets.
 */
using System;
using System.Reflection;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.IQ.Translation;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Gateways.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers;
using Raldatro.DrareTro.Server.ServerCore.Gateways.TranslationGateway;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.Translation
{
	[Trace.Traceable(Trace.TraceLevel.General)]
	public class TranslationGateway : DiscoverableInProcessGatewayBase<TranslationGatewayConfig>
	{
		/// <summary>
		/// Null until LoadTranslator succeeds, and set back to null when no assembly path or type
		/// name is configured.
		/// </summary>
		private ITranslator _translator = null;

		public TranslationGateway(Gateways gatewaysCollection, SessionManager sm)
			: base(gatewaysCollection, sm)
		{
			DiscoveryFeatures.Add(new DiscoveryInfoFeature("http://jabber.org/protocol/langtrans"));
		}

		public ITranslator TranslationService
		{
			get
			{
				return _translator;
			}
		}

		public override void ReadConfiguration()
		{
			// Clearing first means a repeated configuration read does not register the same
			// handlers twice, and a disabled flag leaves no handlers at all.
			PacketHandlers.Clear();

			JabberGatewayConfig config = (JabberGatewayConfig)SessionManager.Server.Configuration.GatewaysConfig["jabber"];
			if (config.JEP171Enabled)
			{
				LoadTranslator();
				PacketHandlers.ScanClassForPacketHandlers(new IQVersionHandlers(this));
				PacketHandlers.ScanClassForPacketHandlers(new IQDiscoInfoHandlers(this));
				PacketHandlers.ScanClassForPacketHandlers(new IQDiscoItemsHandlers(this));
				PacketHandlers.ScanClassForPacketHandlers(new LanguageSupportHandlers(this));
				PacketHandlers.ScanClassForPacketHandlers(new TranslationHandlers(this));
			}
		}

		public override DiscoveryInfoIdentities IdentityList(DiscoveryInfoRequest p, object state)
		{
			DiscoveryInfoIdentity id = new DiscoveryInfoIdentity(RegisteredDiscoCategories.Automation_Translation);
			return new DiscoveryInfoIdentities() { id };
		}

		public override string FriendlyDescription
		{
			get { return "Enables real-time translation of messages."; }
		}

		public override string FriendlyName
		{
			get { return "Translation Gateway"; }
		}

		public override bool IsDefaultPacketHandler
		{
			get { return false; }
		}

		public override string NamePrefix
		{
			// Falls back to the fixed prefix before any configuration has been attached.
			get { return Configuration == null ? "translation" : Configuration.PrefixName; }
		}

		/// <summary>
		/// Loads an instance of the service for translation from the config file.
		/// </summary>
		private void LoadTranslator()
		{
			try
			{
				// Both settings are needed, and a missing one turns translation off instead of
				// raising an error.
				if (String.IsNullOrEmpty(Configuration.AutomatedTranslationPath)
					|| String.IsNullOrEmpty(Configuration.AutomatedTranslationType))
				{
					_translator = null;
					return;
				}

				string type = Configuration.AutomatedTranslationType;
				string assemblyPath = Configuration.AutomatedTranslationPath;

				Assembly asm = Assembly.LoadFrom(assemblyPath);
				if (asm != null)
				{
					try
					{
						// The type name is matched case-insensitively, and a name that is not
						// found throws, which the catch below logs.
						Type t = asm.GetType(type, true, true);

						// Needs a public parameterless constructor. A type that does not implement
						// ITranslator fails the cast and lands in the same catch, which leaves
						// _translator unchanged.
						_translator = (ITranslator)Activator.CreateInstance(t);
					}
					catch (Exception exc)
					{

						if (Trace.WTrace.TraceEnabled)
							Trace.WTrace.TraceError("Translation",
								GetType(),
								"Unable to create translator. type '{0}', assembly '{1}'. Error: {2}",
								type, assemblyPath,
								exc);
					}
				}
				else if (Trace.WTrace.TraceEnabled)
				{
					Trace.WTrace.TraceError("Translation",
						GetType(),
						"Unable to load translator assembly assembly '{0}'.",
						assemblyPath);
				}
			}
			catch (Exception exc)
			{

				if (Trace.WTrace.TraceEnabled)
					Trace.WTrace.TraceError("Translation", GetType(), "Unable to create translator. Error: {0}", exc);
			}
		}
	}
}
