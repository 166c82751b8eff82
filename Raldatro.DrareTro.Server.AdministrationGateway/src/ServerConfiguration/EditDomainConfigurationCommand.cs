/*
 * Applies a domain's general options from a request package: compression, trace logging, user and
 * role cache timeouts, and file transfer. Missing items fall back to defaults. The values are
 * written into the domain properties and the server configuration, and the file trace listener and
 * the domain's stream features are updated to match. The configuration is then saved to disk
 * before the response is marked completed.
 */
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Compression;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.Stream;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.AdHocCommands;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using System;
using System.Collections.Generic;

namespace Raldatro.DrareTro.Server.AdministrationGateway.ServerConfiguration
{
	public class EditDomainConfigurationCommand : ServerConfigurationCommand
	{
		public EditDomainConfigurationCommand(InProcessGatewayBase gw) : base( gw )
		{
            
		}


		public override String Name
		{
			get
            {
                return "Edit Domain Configuration";
			}
		}

		public override String NodeName
		{
			get
            {
				return "administration.serversettings.domain.edit";
			}
		}

		public override String PolicyName()
		{
			return "domain_edit_general_options";
		}


		public override DatasetEnabledCommandResponse ProcessConfigurationCommand( DatasetEnabledCommandRequest p, DatasetEnabledCommandResponse responsePacket )
		{
			// The session domain is resolved through GetRootDomainName, and the settings are
			// applied to that domain's properties.
			String domain = _sessionManager.GetRootDomainName( _sessionManager.GetDomain( p.SocketID ) );
			DomainProperties domainProps = _sessionManager.GetDomainProperties( domain );

			Boolean allowCompression = p.Package.ItemByNameAsBoolean( "compress", true );
			Boolean enableTrace = p.Package.ItemByNameAsBoolean( "trace", false );
			Trace.FileTraceListener.FileTraceLevel traceLevel = ( Trace.FileTraceListener.FileTraceLevel )p.Package.ItemByNameAsInt32( "tracelevel", Convert.ToInt32( Trace.FileTraceListener.FileTraceLevel.Debug ) );
			// Cache timeouts are parsed as TimeSpan text, such as the default 00:00:30.
			// TimeSpan.Parse throws on malformed text, which ends the command before any setting
			// is changed.
			TimeSpan userCacheTimeout = TimeSpan.Parse( p.Package.ItemByNameAsText( "usercache", "00:00:30" ) );
			TimeSpan roleCacheTimeout = TimeSpan.Parse( p.Package.ItemByNameAsText( "rolecache", "00:00:30" ) );
			Boolean fileTransferEnabled = p.Package.ItemByNameAsBoolean( "filetransfer", true );

			domainProps.AllowCompression = allowCompression;
			// Trace and cache settings go to the server-wide configuration rather than to
			// domainProps, so they are not limited to the edited domain.
			_sessionManager.Server.Configuration.TraceLogLevel = traceLevel;
			_sessionManager.Server.Configuration.EnableTraceLog = enableTrace;
			_sessionManager.Server.Configuration.UserCacheExpiration = userCacheTimeout;
			_sessionManager.Server.Configuration.RoleCacheExpiration = roleCacheTimeout;
			domainProps.FileTransferConfiguration.Enabled = fileTransferEnabled;

			// With tracing on, the level is always applied, and a listener that is not paused is
			// also started. With tracing off, the listener is stopped unless its state is still
			// Created.
			if( _sessionManager.Server.Configuration.TraceLogListener != null )
			{

				Trace.FileTraceListener fileTraceListener = _sessionManager.Server.Configuration.TraceLogListener;

				if( enableTrace )
				{
                    if (fileTraceListener.State == Trace.TraceState.Paused)
                    {
						fileTraceListener.GlobalTraceLevel = traceLevel;
					}
					else
					{
						fileTraceListener.GlobalTraceLevel = traceLevel;
						fileTraceListener.Start();
					}


				}
				else if (fileTraceListener.State != Trace.TraceState.Created)
				{
					fileTraceListener.Stop();
				}
			}


			// Compression is added to or removed from this domain's XMPP stream features only when
			// its presence differs from the requested setting. Repeated requests therefore never
			// add it twice.
			StreamFeatureDictionary streamFeatures = ( StreamFeatureDictionary )_sessionManager.Server.Gateways.XMPPGateway.FeaturesByDomain[domainProps.ServerDomainName];
			if( allowCompression )
			{
				if( !streamFeatures.Contains( CompressionStreamFeature.Name ) )
				{
					streamFeatures.Add( new CompressionStreamFeature( true ) );
				}
			}
			else
			{
				if( streamFeatures.Contains( CompressionStreamFeature.Name ) )
				{
					streamFeatures.Remove( CompressionStreamFeature.Name );
				}
			}

			// The save happens after the in-memory changes, so a write failure leaves them applied
			// but unsaved.
			_sessionManager.WriteConfigurationToDisk();

			responsePacket.Status = CommandStatusAttributeEnum.Completed;

			return responsePacket;
    	}

	}
}
